/*
 * Carries a progress report for an event: a message, a progress value and the flags Complete,
 * Failed and Canceled, which each constructor sets to false.
 */
using System;

namespace Components.LiveSet.Preview.CLR
    {
    public class ProgressArgs : EventArgs
        {
        public ProgressArgs ( string m , int p )
            {
            Complete = false;
            Failed = false;
            Canceled = false;
            Message = m;
            Progress = p;
            }

        public ProgressArgs ( string m )
            {
            Complete = false;
            Failed = false;
            Canceled = false;
            Message = m;
            // -1 marks a report that carries no progress number; the empty constructor also uses
            // an empty message.
            Progress = -1;
            }

        public ProgressArgs ()
            {
            Complete = false;
            Failed = false;
            Canceled = false;
            Message = string.Empty;
            Progress = -1;
            }

        public bool Complete;
        public bool Failed;
        public bool Canceled;
        public string Message;
        public int Progress;
        }
    }
