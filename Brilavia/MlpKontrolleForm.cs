/*
 * Shows milk recording results as a Highcharts chart of five time series and a table of raw
 * values. Each series keeps only records where both the date and its own value are set, so a
 * missing value in one measure does not drop points from the others. Fat and protein percentages
 * are multiplied by 10 and cell count and urea divided by 10, as their labels state: a fat value
 * of 4.1 is plotted as 41. The table header takes each column's colour from the series at the same
 * index, so the list order and the header order must match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppCore.InputForm;
using ManagementBase;
using Brilavia.Data;

namespace Brilavia
{
    public class MlpKontrolleForm : Form
    {
        public MlpKontrolleForm(List<Brilavia.Data.TierMLP> mlp) : base("Milchleistungskontrolle")
        {
            List<HighchartsTimeSeries> data = new List<HighchartsTimeSeries>()
            {
                new HighchartsTimeSeries("Milch", 0xA4BE6C, mlp.Where(m => m.MilchMenge != null && m.Datum != null)
                    .Select(m => new DateDoubleItem(m.Datum.Value, (double)m.MilchMenge.Value)).ToList()),
                new HighchartsTimeSeries("Fett (*10)", 0xC6A81B, mlp.Where(m => m.FettPro != null && m.Datum != null)
                    .Select(m => new DateDoubleItem(m.Datum.Value, 10.0 * (double)m.FettPro.Value)).ToList()),
                new HighchartsTimeSeries("Eiweiß (*10)", 0xE27036, mlp.Where(m => m.EiwPro != null && m.Datum != null)
                    .Select(m => new DateDoubleItem(m.Datum.Value, 10.0 * (double)m.EiwPro.Value)).ToList()),
                new HighchartsTimeSeries("Zellen (/10)", 0x81A4BC, mlp.Where(m => m.Zellen != null && m.Datum != null)
                    .Select(m => new DateDoubleItem(m.Datum.Value, 0.1 * m.Zellen.Value)).ToList()),
                new HighchartsTimeSeries("Harnstoff (/10)", 0x109999, mlp.Where(m => m.Harnstoff != null && m.Datum != null)
                    .Select(m => new DateDoubleItem(m.Datum.Value, 0.1 * m.Harnstoff.Value)).ToList())
            };
            Highcharts chart = new Highcharts(data);
            string html = chart.GetHtmlContent();

            Add(new HtmlItem(html, true));

            var table = new HtmTable();
            table.AppendHeaderRow(new object[]{ "Datum", new HtmlCell("Milch"){ Color = data[0].Color},
                new HtmlCell("Fett%"){ Color = data[1].Color},
                new HtmlCell("Eiweiß"){ Color = data[2].Color},
                new HtmlCell("Zell."){ Color =data[3].Color},
                new HtmlCell("Harn"){ Color = data[4].Color}});
            // The explicit type argument selects Enumerable.Reverse, which returns a new sequence,
            // rather than List.Reverse, which reverses in place and returns nothing; rows come out
            // in reverse list order and include records with null values.
            foreach (var m in mlp.Reverse<Brilavia.Data.TierMLP>())
            {
                table.AppendRow(new object[] { m.Datum, m.MilchMenge, m.FettPro, m.EiwPro, m.Zellen, m.Harnstoff });
            }
            Add(table.HtmlItem());
        }
    }
}
