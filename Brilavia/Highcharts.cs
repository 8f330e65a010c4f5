/*
 * Builds a self-contained HTML page that draws one spline chart of dated values, to be shown in an
 * embedded web view. Highcharts keeps the list of HighchartsTimeSeries. GetHtmlContent splices the
 * series colors and each series' ToString output into fixed chart options. Each series in turn
 * renders its DateDoubleItem points through their own ToString, so the JavaScript literal is put
 * together from the point up to the series and then the page.
 */
using System.Collections.Generic;
using System.Linq;
using AppCore;

namespace Brilavia
{
    public class Highcharts
    {
        private List<HighchartsTimeSeries> series;

        public Highcharts(List<HighchartsTimeSeries> series)
        {
            this.series = series;
        }

        public string GetHtmlContent()
        {
            // Highcharts auf Android will das ohne file:// in der src, sonst failed es wegen same origin policy. Weil android lesen aus apk schon file:/// macht (vollstaendig so)
            // also gilt fuer normale web scripts <script src="https://code.highcharts.com/highcharts.js"></script>
            string srcPrefix = We.Are.Android ? "" : "Highcharts/";
            // Colors and series are both emitted in list order, so the chart pairs the i-th color
            // with the i-th series. X06 writes each color as at least six hex digits, so 255
            // becomes '#0000FF'. The series objects are joined with a comma and a newline to form
            // the series array.
            return

 @"
<html>
  <head>
    <script src=""" + srcPrefix + @"highcharts.js""></script>
    <script src=""" + srcPrefix +  @"exporting.js""></script>
    <script type=text/javascript>
Highcharts.setOptions({
    lang: {
        shortMonths: [ 'Jan', 'Feb', 'Mär', 'Apr', 'Mai', 'Jun', 'Jul', 'Aug', 'Sep', 'Okt', 'Nov', 'Dez' ]
    }
});
    </script>
  </head>
  <body>
    <div id=""container""></div>
<script type=text/javascript>

Highcharts.chart('container', {
    chart: { type: 'spline' },
    title: { text: """" },
    exporting: { enabled: false },
    xAxis: {
        type: 'datetime',
        dateTimeLabelFormats: { month: '%e. %b', year: '%b' },
        title: { text: 'Datum' }
    },
    yAxis: {
        title: { text: 'Leistung [kg, %, Anz.]' },
        min: 0
    },
    tooltip: {
        headerFormat: '<b>{series.name}</b><br>',
        pointFormat: '{point.x:%e. %b}: {point.y:.2f}'
    },
    legend: { enabled: false },
    credits: { enabled: false },

    plotOptions: { spline: { marker: { enabled: true } } },

    colors: [ " + string.Join(", ", series.Select(s => "'#" + s.Color.ToString("X06") + "'")) + @"],

    series: [" + string.Join (",\n", series.Select(s => s.ToString())) + @"    ]
});

    </script>
  </body>
</html>
";
        }
    }

    public class HighchartsTimeSeries
    {
        public int Color
        {
            get; private set;
        }

        string Name
        {
            get; set;
        }

        List<DateDoubleItem> Items
        {
            get; set;
        }
        
        public HighchartsTimeSeries(string name, int color, List<DateDoubleItem> items)
        {
            Name = name;
            Color = color;
            Items = items;
        }

        /// <summary>
        /// Produces a JavaScript object literal with the name in double quotes and a data array
        /// holding one point per line. An empty Items list yields an empty data array.
        /// </summary>
        public override string ToString()
        {
            return @"{ name: """ + Name + @""",
data: [
" +
string.Join(",\n", Items.Select(i => i.ToString())) +
@"
]}";
        }
    }

    public class DateDoubleItem
    {
        System.DateTime Date
        {
            get; set;
        }

        double Value
        {
            get; set;
        }
        
        public DateDoubleItem(System.DateTime date = new System.DateTime(), double value = 0)
        {
            Date = date;
            Value = value;
        }

        /// <summary>
        /// Example: a March date with value 2.5 yields [Date.UTC(year, 2, day), 2.5]. The invariant
        /// culture keeps the decimal separator a dot, so the literal stays valid JavaScript even
        /// under a German locale, where 2.5 would otherwise print as 2,5.
        /// </summary>
        public override string ToString()
        {
            // https://api.highcharts.com/highcharts/series.areaspline.data
            // Date.UTC is zero based, in javascript, point can be timestamp or Date.UTC

            // yes, this is an English number
            return string.Format(
                "[Date.UTC({0}, {1}, {2}), {3}]",
                Date.Year, Date.Month - 1, Date.Day, Value.ToString(System.Globalization.CultureInfo.InvariantCulture)
                );
        }
    }
}
