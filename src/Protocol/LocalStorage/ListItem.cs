namespace LocalStorage
{
    /// <summary>One item of a stored list.</summary>
    public struct ListItem
    {
        public long Id;
        public byte[] Data;

        public ListItem(long id, byte[] data)
        {
            Id = id;
            Data = data;
        }
    }
}
