/*
 * Turns a RequestDTO either into commands on a writer or into receipt text.
 */
using ZenviVio.Core.Demo.DTO;

namespace TeltaTia.Core.Abstractions
{
    public interface ISelectCommands
    {
        void Commands(IReceiptWriter writer, RequestDTO request);
        string ReceiptText(RequestDTO request);
    }
}
