namespace TeltaTia.Core.Abstractions
{
    public interface IReciepts
    {
        void BuilsCommand(IReceiptWriter writer);
    }
}
