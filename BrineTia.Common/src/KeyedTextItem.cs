namespace BrineTia.Common
{
    /// <summary>
    /// A list or combo box item: a key with the text shown for it.
    /// </summary>
    public class KeyedTextItem<T>
    {
        public T Key { get; set; }
        public string Text { get; set; }

        public KeyedTextItem(T key, string text)
        {
            Key = key;
            Text = text;
        }

        public override string ToString() => Text;
    }
}
