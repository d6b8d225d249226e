namespace Almeto.Extensions
{
    /// <summary>Casting helpers.</summary>
    public static class CastExtensions
    {
        /// <summary>obj as a T, or default(T) when it is not one.</summary>
        public static T CastOrDefault<T>(this object obj)
        {
            return obj is T ? (T)obj : default(T);
        }
    }
}
