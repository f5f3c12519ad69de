using UnityEngine;
using System;

namespace MIDALIN.Backend
{
    /// <summary>
    /// Describes a method to calculate the difficulty of a check.
    /// </summary>
    public sealed class CheckDifficulty
    {
        /// <summary>
        /// Creates new instance of the <c>CheckDifficulty</c> class with a set difficulty.
        /// </summary>
        /// <param name="difficulty">Difficulty of the current check.</param>
        public CheckDifficulty(DifficultyType difficulty)
        {
            Difficulty = difficulty;
        }

        /// <summary>
        /// Gets the actual difficulty of the current check.
        /// </summary>
        public DifficultyType Difficulty { get; private set; }

        // Types of difficulties for the <c>CheckDifficulty</c> class.
        public enum DifficultyType
        {
            /// <summary>
            /// The values are powers of two, so CheckHub compares difficulty by casting to int.
            /// </summary>
            NONE = 1, // No difficulty.
            EASY = 2, // Easy difficulty.
            AVERAGE = 4, // Average difficulty.
            DIFFICULT = 8, // Difficult difficulty.
            HARD = 16 // Very difficult difficulty.
        }

        /// <summary>
        /// Calculates the difficulty of the check based on three steps.
        /// </summary>
        /// <param name="origin">The step where the evaluation of the check is less difficult.</param>
        /// <param name="value">The value that is being compared.</param>
        /// <param name="step1">A step between the origin and the upper limit.</param>
        /// <param name="step2">A step between the previous step and the upper limit.</param>
        /// <param name="step3">A step between the previous step and the upper limit.</param>
        /// <returns>The difficulty of the check.</returns>
        public static DifficultyType CalculateDifficulty(int origin, int value, int step1, int step2, int step3)
        {
            // Requires origin < step1 < step2 < step3, otherwise it throws. Example: 0, 5, 10, 15
            // is valid; 0, 5, 5, 15 throws.
            if (step1 <= origin || step2 <= step1 || step3 <= step2)
                throw new DifficultyException("Invalid stepping");

            // With origin 0 and steps 5, 10, 15: 3 gives EASY, 7 AVERAGE, 12 DIFFICULT, 20 HARD,
            // and -1 falls below origin and gives NONE.
            if (origin <= value && value <= step1)
                return DifficultyType.EASY;
            else if (step1 < value && value <= step2)
                return DifficultyType.AVERAGE;
            else if (step2 < value && value <= step3)
                return DifficultyType.DIFFICULT;
            else if (step3 < value)
                return DifficultyType.HARD;
            else
                return DifficultyType.NONE;
        }

        /// <summary>
        /// Calculates the difficulty of the check based on three steps centered on the origin.
        /// </summary>
        /// <param name="origin">The step where the evaluation of the check is less difficult.</param>
        /// <param name="value">The value that is being compared.</param>
        /// <param name="step1">A step between the origin and the upper limit.</param>
        /// <param name="step2">A step between the previous step and the upper limit.</param>
        /// <param name="step3">A step between the previous step and the upper limit.</param>
        /// <returns>The difficulty of the check.</returns>
        public static DifficultyType CalculateDifficultySpecular(int origin, int value, int step1, int step2, int step3)
        {
            if (step1 <= origin || step2 <= step1 || step3 <= step2)
                throw new DifficultyException("Invalid stepping");

            // Shifting by origin and taking the absolute distance makes values symmetric about the
            // origin. With origin 10 and steps 15, 20, 25, both 6 and 14 are 4 away and give EASY.
            step1 -= origin;
            step2 -= origin;
            step3 -= origin;
            value -= origin;
            // After Abs the value is never below 0, so NONE can only come back if value - origin
            // overflowed.
            value = Mathf.Abs(value);
            origin = 0;

            if (origin <= value && value <= step1)
                return DifficultyType.EASY;
            else if (step1 < value && value <= step2)
                return DifficultyType.AVERAGE;
            else if (step2 < value && value <= step3)
                return DifficultyType.DIFFICULT;
            else if (step3 < value)
                return DifficultyType.HARD;
            else
                return DifficultyType.NONE;
        }

        /// <summary>
        /// Describes a custom issue with checks' difficulties.
        /// </summary>
        public class DifficultyException : Exception
        {
            /// <summary>
            /// Creates a new <c> DifficultyException</c> object.
            /// </summary>
            public DifficultyException() : base() { }

            /// <summary>
            /// Creates a new <c> DifficultyException</c> object with the inputted message.
            /// </summary>
            /// <param name="msg">Message to be passed as the exeption information</param>
            public DifficultyException(string msg) : base(msg) { }
        }
    }
}
