/*
 * One service request: a command name and a payload later parsed as JSON.
 */
namespace ZenviVio.Core.Demo.DTO
{
    public class RequestDTO
    {
        public string Command { get; set; }
        public object Data { get; set; }
    }
}
