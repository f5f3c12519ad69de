using System.IO;

/// <summary>
/// Abstract parser meant to provide poly methods that implement parsing methodologies used in the program itself.
/// </summary>
namespace MIDALIN.Backend {
    /// <summary>
    /// Subclasses receive a reader both in the constructor and as a parameter to each parse method.
    /// </summary>
    public abstract class ABaseQuestParser : IQuestParserer {

        protected StreamReader reader;

        /// <summary>
        /// Initializes parser
        /// </summary>
        public ABaseQuestParser(StreamReader r) {
            reader = r;
        }

        public abstract Situation DeepParse(StreamReader reader);

        public abstract Quest ShallowParse(StreamReader reader);

    }
}
