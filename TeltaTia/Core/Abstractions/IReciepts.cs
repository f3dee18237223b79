/*
 * Describes a receipt that emits its own commands into a supplied IReceiptWriter.
 */
namespace TeltaTia.Core.Abstractions
{
    public interface IReciepts
    {
        void BuildCommand(IReceiptWriter writer);
    }
}
