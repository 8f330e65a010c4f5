using System;

namespace Brilavia.Data
{
    /// <summary>
    /// Adds a date and three optional key values to the members inherited from
    /// TierDokumentationBase; TroDatum is not nullable, so an unset instance holds
    /// DateTime.MinValue.
    /// </summary>
    public class TierTroDokumentation : ManagementBase.Data.TierDokumentationBase
    {
        public DateTime TroDatum { get; set; }

        public int? Id_Bez_Beh { get; set; }

        public int? Id_Bez_Tech { get; set; }

        public int? Id_Bez_Kom { get; set; }
    }

    /// <summary>
    /// Unlike the other classes here, TierTu has no base class; apart from Id_Tu, Datum and
    /// Verkalbt every member is nullable, so null marks an absent value rather than zero.
    /// </summary>
    public class TierTu
    {
        public int Id_Tu { get; set; }

        public int? Id_Bs { get; set; }

        public int? TuNr { get; set; }

        public DateTime Datum { get; set; }

        public int? Id_Bez_TuErg { get; set; }

        public double? Kosten { get; set; }

        public int? TuWoche { get; set; }

        public int? Id_Bez_Tech { get; set; }

        public bool Verkalbt { get; set; }
    }

    public class TierTuDokumentation : ManagementBase.Data.TierDokumentationBase
    {
        public DateTime TuDatum { get; set; }

        /// <summary>
        /// Not nullable, unlike TierTu.Id_Bez_TuErg, so copying a null from TierTu needs an
        /// explicit default; left unset it reads 0.
        /// </summary>
        public int Id_Bez_TuErg { get; set; }

        public bool Verkalbt { get; set; }

        public int? TrWoche { get; set; }

        public int? Id_Bez_Tech { get; set; }

        public int? Id_Bez_Kom { get; set; }
    }

    public class TierUmsetzDokumentation : ManagementBase.Data.TierDokumentationBase
    {
        public DateTime Umsetz_Datum { get; set; }

        public int? Umsetz_Id_Bez_Fg { get; set; }

        public int? Umsetz_Id_Bez_Hg { get; set; }

        public int? Umsetz_Id_Betrieb { get; set; }

        public int? Umsetz_Id_Bez_Tech { get; set; }

        public int? Umsetz_Id_Bez_Kom { get; set; }
    }

    public class TierZugangDokumentation : ManagementBase.Data.TierDokumentationBase
    {
        public DateTime ZugDatum { get; set; }

        /// <summary>
        /// A reference type, so it stays null unless assigned.
        /// </summary>
        public string Ohrmarke { get; set; }

        public int Id_Bez_ZugArt { get; set; }

        public int? Id_Lieferant { get; set; }

        public int? Id_Bez_Tech { get; set; }

        public int? Id_Bez_Kom { get; set; }

        public int? Id_Bez_Gsl { get; set; }

        public int? Id_Bez_Rasse { get; set; }

        /// <summary>
        /// Nullable, unlike ZugDatum, so a missing value stays distinct from DateTime.MinValue.
        /// </summary>
        public DateTime? Geb_Datum { get; set; }

        /// <summary>
        /// Not nullable, unlike Umsetz_Id_Betrieb, so an unset instance reads 0.
        /// </summary>
        public int BetriebsId { get; set; }
    }
}
