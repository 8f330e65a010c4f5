/*
 * Converts lists of domain objects into SelectableItem lists for selection fields. Each item pairs
 * a display text with the object itself as its data. Several converters sort by the display text
 * first. The address, animal and bull converters also add a long summary line below the title.
 */
using System.Collections.Generic;
using System.Linq;
using AppCore.InputForm;
using ManagementBase;
using ManagementBase.Data;
using Brilavia.Data;
using Betrieb = Brilavia.Data.Betrieb;

namespace Brilavia
{
    public class SelectionOptionsCreator
    {
        public static List<SelectableItem> FromFirms(List<Betrieb> firms)
        {
            return firms.Select(f => new SelectableItem(f.Name, f)).ToList();
        }

        public static List<SelectableItem> FromBezeichnerCodesets(List<BezCodeset> codesets)
        {
            // Sorts and labels by Lang, falling back to Kurz when Lang is null. Codesets without a
            // long text therefore sort among the others by their short text.
            return (from codeset in codesets
                                orderby codeset.Lang ?? codeset.Kurz
                                select new SelectableItem(codeset.Lang ?? codeset.Kurz, codeset)).ToList();
        }

        public static List<SelectableItem> FromAdressen(List<Adresse> adressen)
        {
            return adressen.Select(
                a => new SelectableItem(a.Caption(), a) { Summary = a.Summary(), LongSummary = true }
            ).ToList();
        }

        public static SelectableItem FromTier(Tier tier)
        {
            return new SelectableItem(TierListeForm.GetName(tier), tier) 
            {
                LongSummary = true, 
                Summary = TierListeForm.GetSummary(tier)
            };
        }

        public static List<SelectableItem> FromTiere(List<Tier> tiere)
        {
            return tiere.Select(t => FromTier(t)).ToList();
        }

        public static List<SelectableItem> FromBullen(List<Bulle> bullen)
        {
            // Sorted by Rufkennz, which CreateBulleItem also uses as the item title.
            return (from b in (from b in bullen
                                            orderby b.Ident.Rufkennz
                                            select b).AsEnumerable()
                                     select CreateBulleItem(b)).ToList();
        }

        public static SelectableItem CreateBulleItem(Bulle b)
        {
            // The summary joins name and Ohrmarke with a space: name N and Ohrmarke X1 give 'N
            // X1'. A null name leaves a leading space, as in ' X1', and if both are null the
            // summary stays empty.
            string s = "";
            if(b.Ident.Name != null)
                s = b.Ident.Name;
            if(b.Ident.Ohrmarke != null)
                s += " " + b.Ident.Ohrmarke;
            return new SelectableItem(b.Ident.Rufkennz, b)
            {
                Summary = s,
                LongSummary = true
            };
        }

        public static List<SelectableItem> FromRassen(List<Rasse> rassen)
        {
            // Sorted by Term, which also serves as the item title.
            var selectables = from r in (from r in rassen
                                                       orderby r.Term
                                                       select r).AsEnumerable()
                                     select new SelectableItem(r.Term, r);
            return selectables.ToList();
        }
    }
}
