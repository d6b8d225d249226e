namespace ALMETO.Core
{
    /// <summary>
    /// A value that map editors can set, step up and down and keep within its limits.
    /// </summary>
    public interface IOperable
    {
        decimal Value { get; set; }

        decimal Step { get; }

        decimal MediumStep { get; }

        decimal HighStep { get; }

        decimal Maximo { get; }

        decimal Minimo { get; }
    }
}
