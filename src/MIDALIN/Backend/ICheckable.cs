using Fungus;
using MIDALIN.Condition;

namespace MIDALIN.Backend
{

    public interface ICheckable
    {
        /// <summary>
        /// The difficulty type is nested in CheckDifficulty from MIDALIN.Condition.
        /// </summary>
        CheckDifficulty.DifficultyType Difficulty { get; set;}
        bool Evaluate();
    }
}
