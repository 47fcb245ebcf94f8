namespace SolbeFen
{
    /// <summary>
    /// A range of a script, by token indexes and character offsets, that is not itself a node of
    /// the script; SqlComparisonUtils compares it with nodes by token range.
    /// </summary>
    public class SQLObjectFragment
    {
        public SQLObjectFragment()
        {
        }

        public SQLObjectFragment(int firstTokenIndex, int lastTokenIndex, int startOffset, int fragmentLength)
        {
            FirstTokenIndex = firstTokenIndex;
            LastTokenIndex = lastTokenIndex;
            StartOffset = startOffset;
            FragmentLength = fragmentLength;
        }

        public int FirstTokenIndex { get; set; }

        public int LastTokenIndex { get; set; }

        public int StartOffset { get; set; }

        public int FragmentLength { get; set; }
    }
}
