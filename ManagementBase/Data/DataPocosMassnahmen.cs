/*
 * Defines shared base types: management data whose constructor guarantees non-null lists, and
 * documentation entries with a timestamp, optionally tied to a TierId.
 */
using System;
using System.Collections.Generic;

namespace ManagementBase.Data
{
    public abstract class ManagementDataBase
    {
        public DateTime ErstelltAm { get; set; }

        public List<Betrieb> Betriebe { get; set; }

        public List<string> Features;

        protected ManagementDataBase()
        {
            EnsureListsNotNull();
        }

        /// <summary>
        /// This runs from the constructor, so instances start with empty lists, but a later setter
        /// can still assign null to Betriebe.
        /// </summary>
        private void EnsureListsNotNull()
        {
            if (Betriebe == null) Betriebe = new List<Betrieb>();
            if (Features == null) Features = new List<string>();
        }
    }

    public class DokumentationBase
    {
        public DateTime Zeitpunkt { get; set; }
    }

    public class TierDokumentationBase : DokumentationBase
    {
        public int TierId { get; set; }
    }
}
