/*
 * Models a working day as start and end timestamps with coordinates, plus a list of breaks, each a
 * start/end pair, along with a day note and an update time.
 */
using System;
using System.Collections.Generic;

namespace ManagementBase.Data
{
    public class Arbeitstag
    {
        public Arbeitstag()
        {
            // Each new instance gets a fresh random GUID string as its identity.
            UUID = Guid.NewGuid().ToString();
        }

        public string UUID { get; set; }

        public Zeitstempel Start;
        public Zeitstempel Ende;

        public List<Zeitspanne> Pausen = new List<Zeitspanne>();

        public class Zeitspanne
        {
            public Zeitstempel Start;
            public Zeitstempel Ende;
        }

        public string Tagesnotiz;

        public DateTime LastUpdate;
    }

    public class Zeitstempel
    {
        public DateTime Zeitpunkt;

        public double Latitude;

        public double Longitude;
    }
}
