using System.Linq;
using Brilavia.Data;
using Newtonsoft.Json;
using Xunit;

namespace App.Tests.Data
{
    public class ManagementDataTests
    {
        [Fact]
        public void MasterDataJsonFillsTheDerivedFarmListAndTheAnimals()
        {
            var json = @"{ ""ErstelltAm"": ""2026-05-01T06:00:00"",
                ""Betriebe"": [ {""Id"":1,""Name"":""Hof Berger"",""Kuerzel"":""HB"",""LKVNr"":""77""} ],
                ""Bezeichner"": [ {""Gruppe"":""GSL"",""Codeset"":[ {""Id_Bez"":151,""Code"":""m"",""Lang"":""männlich""} ]} ],
                ""Tiere"": [ {""Ident"":{""Id_Tier"":1,""Rufkennz"":""12"",""Id_Betr"":1,""Geb_Datum"":""2018-03-02T00:00:00""}} ],
                ""Dokumentationstypen"": [""TierBrDokumentation""] }";
            var data = JsonConvert.DeserializeObject<ManagementData>(json);
            var betrieb = Assert.Single(data.Betriebe);
            Assert.Equal("Hof Berger", betrieb.Name);
            Assert.Equal("77", betrieb.LKVNr);
            Assert.IsAssignableFrom<ManagementBase.Data.Betrieb>(betrieb);
            Assert.Equal("12", data.Tiere.Single().Ident.Rufkennz);
            Assert.Equal("m", data.Bezeichner.Single().Codeset.Single().Code);
        }
    }
}
