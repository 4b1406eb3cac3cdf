/*
 * Implements a WCF context channel whose lifecycle does nothing, and whose three callback methods
 * each turn their arguments into one text line for the delegate given at construction. Synchronous
 * open, close and abort are no-ops. Asynchronous begins throw, and every query member returns a
 * fixed value.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using JALLATIX.EIVS.Contract;

namespace Caller
{
    /// <summary>
    /// The main client's end of a session, in-process: Mono has no duplex session channel over
    /// named pipes, so the caller hands the service this channel through OperationContext as WCF
    /// would, and the service's callbacks arrive here as text lines.
    /// </summary>
    public class CallerChannel : IContextChannel, IOcxPlayerWindowCallback
    {
        /// <summary>
        /// The constructor stores this sink as given, so with a null sink every callback throws
        /// when it invokes it.
        /// </summary>
        private readonly Action<string> output;

        public CallerChannel(Action<string> output)
        {
            this.output = output;
        }

        public void OcxPlayer_IVS_OCX_Event(int lEventType, string pEventContent)
        {
            // Example: event type 3 with content "<x/>" sends "callback OcxPlayer_IVS_OCX_Event: 3
            // <x/>"; string concatenation turns the int into text.
            output("callback OcxPlayer_IVS_OCX_Event: " + lEventType + " " + pEventContent);
        }

        public void TVWallEventHandle(string pTVWallMsg)
        {
            output("callback TVWallEventHandle: " + pTVWallMsg);
        }

        public void TvWallSequenceHandle(string sequenceXml)
        {
            output("callback TvWallSequenceHandle: " + sequenceXml);
        }

        public bool AllowOutputBatching { get; set; }
        /// <summary>
        /// The sessions, addresses and extensions here all return null, so any code that reads them
        /// must cope with null.
        /// </summary>
        public IInputSession InputSession { get { return null; } }
        public EndpointAddress LocalAddress { get { return null; } }
        public TimeSpan OperationTimeout { get; set; }
        public IOutputSession OutputSession { get { return null; } }
        public EndpointAddress RemoteAddress { get { return null; } }
        /// <summary>
        /// A fixed id, so every instance reports the same session.
        /// </summary>
        public string SessionId { get { return "caller"; } }
        /// <summary>
        /// Stays Opened even after Close or Abort, since neither changes anything.
        /// </summary>
        public CommunicationState State { get { return CommunicationState.Opened; } }
        public IExtensionCollection<IContextChannel> Extensions { get { return null; } }
#pragma warning disable CS0067 // A channel that never changes state raises none of these.
        public event EventHandler Closed, Closing, Faulted, Opened, Opening;
#pragma warning restore CS0067
        public void Abort() { }
        public void Close() { }
        public void Close(TimeSpan timeout) { }
        public void Open() { }
        public void Open(TimeSpan timeout) { }
        /// <summary>
        /// Asynchronous open and close cannot start, though EndOpen and EndClose accept any result
        /// and do nothing.
        /// </summary>
        public IAsyncResult BeginClose(AsyncCallback callback, object state) { throw new NotSupportedException(); }
        public IAsyncResult BeginClose(TimeSpan timeout, AsyncCallback callback, object state) { throw new NotSupportedException(); }
        public IAsyncResult BeginOpen(AsyncCallback callback, object state) { throw new NotSupportedException(); }
        public IAsyncResult BeginOpen(TimeSpan timeout, AsyncCallback callback, object state) { throw new NotSupportedException(); }
        public void EndClose(IAsyncResult result) { }
        public void EndOpen(IAsyncResult result) { }
        /// <summary>
        /// No property is offered; every request gives null.
        /// </summary>
        public T GetProperty<T>() where T : class { return null; }
    }
}
