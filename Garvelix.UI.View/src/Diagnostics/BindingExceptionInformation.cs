/*
 * A serializable record of six diagnostic values: call stack text, date and time, logical
 * operation stack text, process and thread IDs, and a long timestamp. It can only be constructed
 * inside this assembly, and since every setter is private, nothing outside the class can change it
 * afterwards.
 */
using System;

namespace Garvelix.UI.View.Diagnostics
{
    [Serializable]
    public sealed class BindingExceptionInformation
    {
        public string Callstack
        {
            get;
            private set;
        }

        public DateTime DateTime
        {
            get;
            private set;
        }

        public string LogicalOperationStack
        {
            get;
            private set;
        }

        public int ProcessId
        {
            get;
            private set;
        }

        public int ThreadId
        {
            get;
            private set;
        }

        public long Timestamp
        {
            get;
            private set;
        }

        /// <summary>
        /// Copies each argument into its property exactly as given, with no checks, so null strings
        /// stay null.
        /// </summary>
        internal BindingExceptionInformation(string callstack, DateTime datetime, string logicalOperationStack, int processId, int threadId, long timestamp)
        {
            this.Callstack = callstack;
            this.DateTime = datetime;
            this.LogicalOperationStack = logicalOperationStack;
            this.ProcessId = processId;
            this.ThreadId = threadId;
            this.Timestamp = timestamp;
        }
    }
}
