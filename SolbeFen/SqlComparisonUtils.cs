/*
 * Compares two syntax fragments only by their positions in the token stream, treating each as the
 * inclusive range FirstTokenIndex..LastTokenIndex; text and node type are never looked at. Each of
 * the seven relations is written for every pairing of SQLObjectFragment and TSqlFragment, with
 * identical bodies, so a change to one relation has to be repeated in all four overloads. Argument
 * order matters: fragment1 is the reference or outer range and fragment2 the range being tested.
 * SqlLiteralComparer uses Equals to treat two Literal nodes as the same when they cover the same
 * tokens.
 */
#pragma warning disable 1591
namespace SolbeFen
{
    using System.Diagnostics.CodeAnalysis;
    using Microsoft.Data.Schema.ScriptDom.Sql;

    [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1650:ElementDocumentationMustBeSpelledCorrectly", Justification = "Spell check fails to microsoft.")]
    public static class SqlComparisonUtils
    {
        /// <summary>
        /// True when fragment2's range lies inside fragment1's, ends included; with fragment1 =
        /// 3..10, both 3..10 and 5..7 give true, while 2..7 gives false.
        /// </summary>
        public static bool Contains(SQLObjectFragment fragment1, SQLObjectFragment fragment2)
        {
            return fragment1.FirstTokenIndex <= fragment2.FirstTokenIndex && fragment2.LastTokenIndex <= fragment1.LastTokenIndex;
        }

        /// <summary>
        /// Both ends must lie strictly inside: with fragment1 = 3..10, 3..7 gives false because the
        /// first tokens coincide, and 4..9 gives true.
        /// </summary>
        public static bool StrictlyContains(SQLObjectFragment fragment1, SQLObjectFragment fragment2)
        {
            return fragment1.FirstTokenIndex < fragment2.FirstTokenIndex && fragment2.LastTokenIndex < fragment1.LastTokenIndex;
        }

        /// <summary>
        /// Containment in which at most one end may coincide. With fragment1 = 3..10, both 3..7 and
        /// 5..10 give true, and 3..10 gives false because both ends match. Strict containment such
        /// as 4..9 also gives true.
        /// </summary>
        public static bool SemiContains(SQLObjectFragment fragment1, SQLObjectFragment fragment2)
        {
            return fragment1.FirstTokenIndex <= fragment2.FirstTokenIndex && fragment2.LastTokenIndex < fragment1.LastTokenIndex ||
                   fragment1.FirstTokenIndex < fragment2.FirstTokenIndex && fragment2.LastTokenIndex <= fragment1.LastTokenIndex;
        }

        /// <summary>
        /// Same first and last token, e.g. 3..10 and 3..10; fragments of different node types that
        /// cover the same tokens also compare equal.
        /// </summary>
        public static bool Equals(SQLObjectFragment fragment1, SQLObjectFragment fragment2)
        {
            return fragment1.FirstTokenIndex == fragment2.FirstTokenIndex && fragment1.LastTokenIndex == fragment2.LastTokenIndex;
        }

        /// <summary>
        /// Shared first token, and fragment2 may not run past fragment1's end: with fragment1 =
        /// 3..10, 3..5 gives true and 3..12 gives false.
        /// </summary>
        public static bool StartsWith(SQLObjectFragment fragment1, SQLObjectFragment fragment2)
        {
            return fragment1.FirstTokenIndex == fragment2.FirstTokenIndex && fragment2.LastTokenIndex <= fragment1.LastTokenIndex;
        }

        /// <summary>
        /// Mirror of StartsWith, requiring a shared last token with fragment2 starting no earlier:
        /// with fragment1 = 3..10, 6..10 gives true and 1..10 gives false.
        /// </summary>
        public static bool EndsWith(SQLObjectFragment fragment1, SQLObjectFragment fragment2)
        {
            return fragment1.FirstTokenIndex <= fragment2.FirstTokenIndex && fragment1.LastTokenIndex == fragment2.LastTokenIndex;
        }

        /// <summary>
        /// True when either end of fragment2 falls inside fragment1: with fragment1 = 3..10, both
        /// 8..15 and 1..4 give true. A fragment2 that wholly encloses fragment1, such as 1..15,
        /// meets neither clause and gives false, so swapping the arguments can change the answer.
        /// </summary>
        public static bool Intersects(SQLObjectFragment fragment1, SQLObjectFragment fragment2)
        {
            return fragment1.FirstTokenIndex <= fragment2.FirstTokenIndex && fragment2.FirstTokenIndex <= fragment1.LastTokenIndex ||
                   fragment1.FirstTokenIndex <= fragment2.LastTokenIndex && fragment2.LastTokenIndex <= fragment1.LastTokenIndex;
        }

        /// <summary>
        /// The same seven relations with a TSqlFragment as the outer fragment1; the bodies match
        /// the SQLObjectFragment pair above.
        /// </summary>
        public static bool Contains(TSqlFragment fragment1, SQLObjectFragment fragment2)
        {
            return fragment1.FirstTokenIndex <= fragment2.FirstTokenIndex && fragment2.LastTokenIndex <= fragment1.LastTokenIndex;
        }

        public static bool StrictlyContains(TSqlFragment fragment1, SQLObjectFragment fragment2)
        {
            return fragment1.FirstTokenIndex < fragment2.FirstTokenIndex && fragment2.LastTokenIndex < fragment1.LastTokenIndex;
        }

        public static bool SemiContains(TSqlFragment fragment1, SQLObjectFragment fragment2)
        {
            return fragment1.FirstTokenIndex <= fragment2.FirstTokenIndex && fragment2.LastTokenIndex < fragment1.LastTokenIndex ||
                   fragment1.FirstTokenIndex < fragment2.FirstTokenIndex && fragment2.LastTokenIndex <= fragment1.LastTokenIndex;
        }

        public static bool Equals(TSqlFragment fragment1, SQLObjectFragment fragment2)
        {
            return fragment1.FirstTokenIndex == fragment2.FirstTokenIndex && fragment1.LastTokenIndex == fragment2.LastTokenIndex;
        }

        public static bool StartsWith(TSqlFragment fragment1, SQLObjectFragment fragment2)
        {
            return fragment1.FirstTokenIndex == fragment2.FirstTokenIndex && fragment2.LastTokenIndex <= fragment1.LastTokenIndex;
        }

        public static bool EndsWith(TSqlFragment fragment1, SQLObjectFragment fragment2)
        {
            return fragment1.FirstTokenIndex <= fragment2.FirstTokenIndex && fragment1.LastTokenIndex == fragment2.LastTokenIndex;
        }

        public static bool Intersects(TSqlFragment fragment1, SQLObjectFragment fragment2)
        {
            return fragment1.FirstTokenIndex <= fragment2.FirstTokenIndex && fragment2.FirstTokenIndex <= fragment1.LastTokenIndex ||
                   fragment1.FirstTokenIndex <= fragment2.LastTokenIndex && fragment2.LastTokenIndex <= fragment1.LastTokenIndex;
        }

        /// <summary>
        /// The same relations with the types swapped: a SQLObjectFragment is the outer range and a
        /// TSqlFragment is tested.
        /// </summary>
        public static bool Contains(SQLObjectFragment fragment1, TSqlFragment fragment2)
        {
            return fragment1.FirstTokenIndex <= fragment2.FirstTokenIndex && fragment2.LastTokenIndex <= fragment1.LastTokenIndex;
        }

        public static bool StrictlyContains(SQLObjectFragment fragment1, TSqlFragment fragment2)
        {
            return fragment1.FirstTokenIndex < fragment2.FirstTokenIndex && fragment2.LastTokenIndex < fragment1.LastTokenIndex;
        }

        public static bool SemiContains(SQLObjectFragment fragment1, TSqlFragment fragment2)
        {
            return fragment1.FirstTokenIndex <= fragment2.FirstTokenIndex && fragment2.LastTokenIndex < fragment1.LastTokenIndex ||
                   fragment1.FirstTokenIndex < fragment2.FirstTokenIndex && fragment2.LastTokenIndex <= fragment1.LastTokenIndex;
        }

        public static bool Equals(SQLObjectFragment fragment1, TSqlFragment fragment2)
        {
            return fragment1.FirstTokenIndex == fragment2.FirstTokenIndex && fragment1.LastTokenIndex == fragment2.LastTokenIndex;
        }

        public static bool StartsWith(SQLObjectFragment fragment1, TSqlFragment fragment2)
        {
            return fragment1.FirstTokenIndex == fragment2.FirstTokenIndex && fragment2.LastTokenIndex <= fragment1.LastTokenIndex;
        }

        public static bool EndsWith(SQLObjectFragment fragment1, TSqlFragment fragment2)
        {
            return fragment1.FirstTokenIndex <= fragment2.FirstTokenIndex && fragment1.LastTokenIndex == fragment2.LastTokenIndex;
        }

        public static bool Intersects(SQLObjectFragment fragment1, TSqlFragment fragment2)
        {
            return fragment1.FirstTokenIndex <= fragment2.FirstTokenIndex && fragment2.FirstTokenIndex <= fragment1.LastTokenIndex ||
                   fragment1.FirstTokenIndex <= fragment2.LastTokenIndex && fragment2.LastTokenIndex <= fragment1.LastTokenIndex;
        }

        /// <summary>
        /// The pairing for two ScriptDom TSqlFragment nodes, with the same bodies again.
        /// </summary>
        public static bool Contains(TSqlFragment fragment1, TSqlFragment fragment2)
        {
            return fragment1.FirstTokenIndex <= fragment2.FirstTokenIndex && fragment2.LastTokenIndex <= fragment1.LastTokenIndex;
        }

        public static bool StrictlyContains(TSqlFragment fragment1, TSqlFragment fragment2)
        {
            return fragment1.FirstTokenIndex < fragment2.FirstTokenIndex && fragment2.LastTokenIndex < fragment1.LastTokenIndex;
        }

        public static bool SemiContains(TSqlFragment fragment1, TSqlFragment fragment2)
        {
            return fragment1.FirstTokenIndex <= fragment2.FirstTokenIndex && fragment2.LastTokenIndex < fragment1.LastTokenIndex ||
                   fragment1.FirstTokenIndex < fragment2.FirstTokenIndex && fragment2.LastTokenIndex <= fragment1.LastTokenIndex;
        }

        public static bool Equals(TSqlFragment fragment1, TSqlFragment fragment2)
        {
            return fragment1.FirstTokenIndex == fragment2.FirstTokenIndex && fragment1.LastTokenIndex == fragment2.LastTokenIndex;
        }

        public static bool StartsWith(TSqlFragment fragment1, TSqlFragment fragment2)
        {
            return fragment1.FirstTokenIndex == fragment2.FirstTokenIndex && fragment2.LastTokenIndex <= fragment1.LastTokenIndex;
        }

        public static bool EndsWith(TSqlFragment fragment1, TSqlFragment fragment2)
        {
            return fragment1.FirstTokenIndex <= fragment2.FirstTokenIndex && fragment1.LastTokenIndex == fragment2.LastTokenIndex;
        }

        public static bool Intersects(TSqlFragment fragment1, TSqlFragment fragment2)
        {
            return fragment1.FirstTokenIndex <= fragment2.FirstTokenIndex && fragment2.FirstTokenIndex <= fragment1.LastTokenIndex ||
                   fragment1.FirstTokenIndex <= fragment2.LastTokenIndex && fragment2.LastTokenIndex <= fragment1.LastTokenIndex;
        }
    }
}
#pragma warning restore 1591
