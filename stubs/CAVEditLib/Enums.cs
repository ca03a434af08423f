// Stand-in for the COM converter library CAVEditLib: the enumerations its callers use.
// The work itself is handed to ffmpeg and ffprobe (see CAVConverterClass and CAVPrope).
namespace CAVEditLib
{
    /// <summary>
    /// How much the converter writes to its log file.
    /// </summary>
    public enum CLogLevel
    {
        LL_VERBOS
    }

    /// <summary>
    /// Priority of the conversion processes.
    /// </summary>
    public enum CThreadPriority
    {
        THREAD_PRIORITY_ABOVE_NORMAL
    }

    /// <summary>
    /// The target an output is made for; OTT_DVD gives DVD-compliant output.
    /// </summary>
    public enum COptionTargetType
    {
        tg_OTHERS,
        OTT_DVD
    }

    /// <summary>
    /// Type of the decoded picture; ptUnknown when nothing is decoded, ptDecoded for a frame
    /// ffmpeg gave.
    /// </summary>
    public enum CPictureType
    {
        ptUnknown,
        ptDecoded
    }

    /// <summary>
    /// How the probe seeks.
    /// </summary>
    public enum CSeekFlag
    {
        sfAnyKeyFrame,
        sfAnyFrame,
        sfFrameOfType
    }
}
