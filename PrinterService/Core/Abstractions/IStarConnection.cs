/*
 * Exposes the StarIO port that a Star printer connection currently holds.
 */
using StarMicronics.StarIO;

namespace PrinterService.Core.Abstractions
{
    public interface IStarConnection
    {
        IPort Port { get; }
    }
}
