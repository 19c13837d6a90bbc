/*
 * Declares the callback shape for scan progress, which receives one AVScanProgressArgs value.
 */
using ixvaZo;

namespace Engine.Mac
{
    public delegate void ScanProgressDelegate(AVScanProgressArgs progress);
}
