/*
 * Callback signatures for receiving CAVEditLib progress and termination info objects.
 */
using CAVEditLib;

namespace Sytemex.VideoConverter.ConversionCore
{
    public delegate void ProgressInfoHandler(ICProgressInfo info);
    public delegate void TerminateInfoHandler(ICTerminateInfo info);
}
