#:project ../src/Game.csproj
#:property Nullable=disable
// Packs src/Resources/Data/balance_src.csv (header row = stat.Stat field names) into balance.bytes
// with stat.Stats.Pack, and writes map.bytes with d2fog.MapDataGenerator. Run from the repo root:
// dotnet run tools/PackData.cs
using System;
using System.IO;

string dir = Path.Combine("src", "Resources", "Data");
string[] lines = File.ReadAllLines(Path.Combine(dir, "balance_src.csv"));
string[] header = lines[0].Split(',');
stat.Stats stats = new stat.Stats();

for (int i = 1; i < lines.Length; i++) {
    if (lines[i].Trim().Length == 0) {
        continue;
    }
    string[] cells = lines[i].Split(',');
    stat.Stat s = new stat.Stat();
    for (int c = 0; c < header.Length; c++) {
        var field = typeof(stat.Stat).GetField(header[c]);
        string value = c < cells.Length ? cells[c].Trim() : "";
        field.SetValue(s, field.FieldType == typeof(int) ? int.Parse(value) : value);
    }
    stats.stats.Add(s);
}

using (BinaryWriter writer = new BinaryWriter(File.Create(Path.Combine(dir, "balance.bytes")))) {
    stats.Pack(writer);
}
d2fog.MapDataGenerator.CreateDataFile(Path.Combine(dir, "map.bytes"));
Console.WriteLine("packed " + stats.stats.Count + " records, wrote map.bytes");
