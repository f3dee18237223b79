/*
 * Declares a disposable HTTP listener helper that starts listening, receives listener contexts and
 * executes request DTOs against them.
 */
using System;
using System.Net;
using ZenviVio.Core.Demo.DTO;

namespace PrinterService.Core.Abstractions
{
    public interface IApiHelper:IDisposable
    {
        void StartListening();
        void ReceiveRequest(HttpListenerContext context);
        bool ExecuteCommand(RequestDTO request, HttpListenerContext context);
    }
}
