namespace IXVELIO.Serialization
{
    /// <summary>
    /// A data object kept with the serialized string it was last saved as, so edits can be
    /// told from the saved state: isChanged compares the data's current serialized form with
    /// that string.
    /// </summary>
    public class DataWithInitialSerializeString<T> where T : ISerializable
    {
        public T data { get; set; }

        public string serializeString { get; set; }

        public bool isChanged
        {
            get { return data == null ? serializeString != null : data.Serialize() != serializeString; }
        }

        /// <summary>The saved state becomes the serialized form of the data given.</summary>
        public void UpdateSerializeString(T savedData)
        {
            serializeString = savedData == null ? null : savedData.Serialize();
        }
    }
}
