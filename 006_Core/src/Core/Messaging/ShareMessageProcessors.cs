/*
 * Message processors that handle stored feed messages in batches. A batch runs BeginBatch, then
 * ProcessMessage or ProcessDeleteMessage for each message, then EndBatch and PostBatch.
 * TypedMessageProcessor passes each batch stage to every registered processor and to a default
 * one, but sends each message only to the processor registered for its msg.Id.Type, or to the
 * default when none is registered. The DoNothing processors meet the interfaces without side
 * effects and serve as that default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Core.Model;
using Gartevia;

namespace Core.Messaging
{
    public class DoNothingProcessor<TStorageContext> : IMessageProcessor<TStorageContext>
    {
        #region IMessageProcessor<TStorageContext> Members

        public DoNothingProcessor()
        {
            
        }

        public void BeginBatch(TStorageContext storage, Task commit)
        {
        }

        public object ProcessMessage(TStorageContext storage, Feed feed, Gartevia.LDMessage msg, MMessage reference)
        {
            return null;
        }

        public void ProcessDeleteMessage(TStorageContext storage, Feed feed, Gartevia.LDMessage msg, MMessage reference)
        {
        }

        public void EndBatch(TStorageContext storage)
        {
        }

        public void PostBatch()
        {
        }

        #endregion
    }


    public class RealtimeDoNothingProcessor: IRealtimeMessageProcessor
    {
 

        #region IRealtimeMessageProcessor Members

        public RealtimeDoNothingProcessor()
        {

        }

        public void ProcessMessage(LDRealtimeMessage msg)
        {
        }
        
        #endregion
    }

    public class TypedMessageProcessor<TStorageContext>: IMessageProcessor<TStorageContext>
    {
        /// <summary>
        /// Time and message count for one type. The stopwatch is started and stopped around each
        /// call, so it sums across calls.
        /// </summary>
        private class Diagnostic
        {
            public System.Diagnostics.Stopwatch Stopwatch;
            public int Count;
        }

        private readonly Dictionary<string, Diagnostic> _Diagnostics;

        /// <summary>
        /// Count and timer for messages that no registered type matched and that went to
        /// DefaultProcessor.
        /// </summary>
        private int _DefaultCount;

        private readonly System.Diagnostics.Stopwatch _DefaultTimer = new System.Diagnostics.Stopwatch();

        public IMessageProcessor<TStorageContext> DefaultProcessor;
        
        readonly Dictionary<string, IMessageProcessor<TStorageContext>> _Processors;

        /// <summary>
        /// Write-only. Registering a type replaces any earlier processor for it and, when
        /// diagnostics are on, resets that type's timer and count. One processor object may be
        /// registered under several types.
        /// </summary>
        public IMessageProcessor<TStorageContext> this[string type]
        {
            set
            {
                _Processors[type] = value;
                if (_Diagnostics != null)
                {
                    _Diagnostics[type] = new Diagnostic()
                                             {
                                                 Count = 0,
                                                 Stopwatch = new System.Diagnostics.Stopwatch()
                                             };
                }
               


            }
            
        }

        public TypedMessageProcessor()
        {
            // Unregistered types go to a DoNothingProcessor, so their messages are ignored and
            // ProcessMessage returns null.
            DefaultProcessor = new DoNothingProcessor<TStorageContext>();
            _Processors = new Dictionary<string, IMessageProcessor<TStorageContext>>();
            _Diagnostics = null;
        }

        public TypedMessageProcessor(IMessageProcessor<TStorageContext> defaultProcessor)
        {
            // defaultProcessor is called at every batch stage, so it must not be null.
            DefaultProcessor = defaultProcessor;
            _Processors = new Dictionary<string, IMessageProcessor<TStorageContext>>();
            _Diagnostics = null;
        }

        #region IMessageProcessor<TStorageContext> Members

        public void BeginBatch(TStorageContext storage, Task commit)
        {
            // Every registered processor takes part in each batch whatever types the batch
            // contains. A processor registered under two types is called once per registration.
            foreach(var p in _Processors.Values)
            {
                p.BeginBatch(storage, commit);
            }

            DefaultProcessor.BeginBatch(storage, commit);
        }

        public object ProcessMessage(TStorageContext storage, Feed feed, Gartevia.LDMessage msg, MMessage reference)
        {
            // The dispatch key is msg.Id.Type with an exact match; the default processor takes
            // everything else.
            if(_Processors.ContainsKey(msg.Id.Type))
            {
                if (_Diagnostics != null)
                {
                    // The indexer adds a diagnostics entry whenever it adds a processor, so this
                    // lookup finds one for every registered type.
                    var diag = _Diagnostics[msg.Id.Type];
                    diag.Stopwatch.Start();
                    diag.Count++;

                    var ret = _Processors[msg.Id.Type].ProcessMessage(storage, feed, msg, reference);
                    diag.Stopwatch.Stop();
                    return ret;

                }


                return _Processors[msg.Id.Type].ProcessMessage(storage, feed, msg, reference);
            }
            else
            {
                if (_Diagnostics != null)
                {
                    _DefaultCount++;
                    _DefaultTimer.Start();

                    var ret = DefaultProcessor.ProcessMessage(storage, feed, msg, reference);
                    _DefaultTimer.Stop();

                    return ret;
                    
                }
                
                return DefaultProcessor.ProcessMessage(storage, feed, msg, reference);
            }
        }

        public void ProcessDeleteMessage(TStorageContext storage, Feed feed, Gartevia.LDMessage msg, MMessage reference)
        {
            if (_Processors.ContainsKey(msg.Id.Type))
            {

                if (_Diagnostics != null)
                {
                    var diag = _Diagnostics[msg.Id.Type];
                    diag.Stopwatch.Start();
                    diag.Count++;

                    _Processors[msg.Id.Type].ProcessDeleteMessage(storage, feed, msg, reference);
                    
                    diag.Stopwatch.Stop();


                }
                else
                {
                    _Processors[msg.Id.Type].ProcessDeleteMessage(storage, feed, msg, reference);
                }
            }
            else
            {
                if (_Diagnostics != null)
                {
                    _DefaultCount++;
                    _DefaultTimer.Start();

                    DefaultProcessor.ProcessDeleteMessage(storage, feed, msg, reference);
                    if (_Diagnostics != null)
                    {
                        _DefaultTimer.Stop();
                    }

                    
                } else
                {
                    DefaultProcessor.ProcessDeleteMessage(storage, feed, msg, reference);
                }

            }
        }

        /// <summary>
        /// Same order as BeginBatch: registered processors first, then the default.
        /// </summary>
        public void EndBatch(TStorageContext storage)
        {
            foreach (var p in _Processors.Values)
            {
                p.EndBatch(storage);
            }
            DefaultProcessor.EndBatch(storage);
        }

        public void PostBatch()
        {
            if (_Diagnostics != null)
            {
                var sb = new StringBuilder("Per-type times: ");
                foreach (var kvp in _Diagnostics)
                {
                    // Types whose stopwatch has never accumulated any ticks are left out of the
                    // summary.
                    if (kvp.Value.Stopwatch.ElapsedTicks == 0)
                    {
                        continue;
                    }

                    // Each entry reads type(count):seconds. For example, 1500 ms over 3 messages
                    // of type x gives "x(3):1.5".
                    sb.Append(kvp.Key).Append("(").Append(kvp.Value.Count).Append("):")
                        .Append(kvp.Value.Stopwatch.ElapsedMilliseconds/1000.0).Append(" ");
                }


                sb.Append("default(").Append(_DefaultCount).Append(")");


                sb.Append(":");

                sb.Append(_DefaultTimer.ElapsedMilliseconds/1000.0);
            }
            
            foreach (var p in _Processors.Values)
            {
                p.PostBatch();
            }

            DefaultProcessor.PostBatch();
        }
        #endregion
    }
}
