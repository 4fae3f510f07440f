/*
 * Mode passed to ICoreSerializer.Open: read or write; csmTextRead is obsolete, with
 * ICoreXMLSerializer.ConsumeStream named as its replacement.
 */
using System;
namespace torneTec.HostCoreServer
{
    #region Enumerations

    /// <summary>
    /// Defines the serialize modes
    /// </summary>
    public enum CoreSerializeModes
    {
        csmRead,
        csmWrite,
        [Obsolete("Use ICoreXMLSerializer.ConsumeStream instead.")]
        csmTextRead,
    }

    #endregion
}
