using System;

namespace CommonControls.Code.MainPlayer.WebSocket.Publish
{
    /// <summary>
    /// Topic group a monitored property is published under.
    /// </summary>
    public enum PublisherType
    {
        None,
        PlaylistAll,
        Notifications
    }

    /// <summary>
    /// Settings objects a monitored property is read from, named where no type stands for them.
    /// </summary>
    public enum applicationSettings
    {
        playlistSettings,
        notifications
    }

    /// <summary>
    /// Open-file settings (StateSettings.browseAssets) a monitored property is read from.
    /// </summary>
    public class MediaFile
    {
    }

    /// <summary>
    /// Describes a monitored property on the members of the Publisher's property enums: where the
    /// value comes from, the client-side property name and the topic group.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class PropAttrAttribute : Attribute
    {
        public object source { get; }
        public string propertyName { get; }
        public PublisherType publisherType { get; }
        public bool MustAppend { get; set; } = true;

        public PropAttrAttribute(object source, string propertyName, PublisherType publisherType)
        {
            this.source = source;
            this.propertyName = propertyName;
            this.publisherType = publisherType;
        }
    }
}
