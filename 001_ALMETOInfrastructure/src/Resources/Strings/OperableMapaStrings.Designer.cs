using System.Globalization;
using System.Resources;

namespace ALMETO.Infrastructure.Resources.Strings
{
    /// <summary>
    /// Strongly typed access to OperableMapaStrings.resx: the titles of the map editor's prompts.
    /// </summary>
    public class OperableMapaStrings
    {
        private static ResourceManager _resourceManager;

        public static ResourceManager ResourceManager
        {
            get
            {
                if (_resourceManager == null)
                    _resourceManager = new ResourceManager("ALMETO.Infrastructure.Resources.Strings.OperableMapaStrings", typeof(OperableMapaStrings).Assembly);
                return _resourceManager;
            }
        }

        public static CultureInfo Culture { get; set; }

        /// <summary>"Novo valor"</summary>
        public static string NovoValorLabel
        {
            get { return ResourceManager.GetString("NovoValorLabel", Culture); }
        }

        /// <summary>"Porcentagem"</summary>
        public static string PorcentagemLabel
        {
            get { return ResourceManager.GetString("PorcentagemLabel", Culture); }
        }

        /// <summary>"Interpolar"</summary>
        public static string InterpolarLabel
        {
            get { return ResourceManager.GetString("InterpolarLabel", Culture); }
        }
    }
}
