namespace dalmedor.Views.Modules
{
    /// <summary>
    /// One choice of a multi-choice picker; Position is its index in the picker's list.
    /// </summary>
    public class CheckedItem
    {
        public string Text { get; set; }
        public bool IsChecked { get; set; }
        public int Position { get; set; }
    }
}
