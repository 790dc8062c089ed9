/*
 * Routes each realtime message by its Type string to the processor registered for that type
 * through the indexer. Unregistered types go to DefaultProcessor, which is a
 * RealtimeDoNothingProcessor unless another one is given to the constructor.
 */
using Gartevia;
using System.Collections.Generic;
using System.Diagnostics;

namespace Core.Messaging
{
    public class RealtimeTypedMessageProcessor : IRealtimeMessageProcessor
    {
        private readonly Stopwatch _DefaultTimer = new Stopwatch();

        private readonly Dictionary<string, IRealtimeMessageProcessor> _Processors =
            new Dictionary<string, IRealtimeMessageProcessor>();
        private readonly Dictionary<string, Diagnostic> _Diagnostics;
        private int _DefaultCount;

        public RealtimeTypedMessageProcessor()
        {
            DefaultProcessor = new RealtimeDoNothingProcessor();
        }

        public RealtimeTypedMessageProcessor(IRealtimeMessageProcessor defaultProcessor)
        {
            DefaultProcessor = defaultProcessor;
        }

        public IRealtimeMessageProcessor DefaultProcessor;
        /// <summary>
        /// Write-only: assigning a type that is already registered replaces its processor.
        /// </summary>
        public IRealtimeMessageProcessor this[string type]
        {
            set
            {
                _Processors[type] = value;
                if (_Diagnostics != null)
                    _Diagnostics[type] = new Diagnostic {Count = 0, Stopwatch = new Stopwatch()};
            }
        }

        /// <summary>
        /// Exceptions from the chosen processor are not caught here;
        /// GarteviaMessageProcessor.ProcessLiveReceived catches and logs them.
        /// </summary>
        public void ProcessMessage(LDRealtimeMessage msg)
        {
            if (_Processors.ContainsKey(msg.Type))
            {
                if (_Diagnostics != null)
                {
                    var stat = _Diagnostics[msg.Type];
                    stat.Stopwatch.Start();
                    stat.Count++;
                    _Processors[msg.Type].ProcessMessage(msg);
                    stat.Stopwatch.Stop();
                } else
                {
                    _Processors[msg.Type].ProcessMessage(msg);
                }
            } else
            {
                if (_Diagnostics != null)
                {
                    _DefaultCount++;
                    _DefaultTimer.Start();
                    DefaultProcessor.ProcessMessage(msg);
                    _DefaultTimer.Stop();
                }
                else
                {
                    DefaultProcessor.ProcessMessage(msg);
                }
            }
        }

        private class Diagnostic
        {
            public Stopwatch Stopwatch;
            public int Count;
        }
    }
}
