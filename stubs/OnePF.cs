// Stand-in for OnePF's JSON class: setting `serialized` parses a JSON object into `fields`; the
// parsing is System.Text.Json's.
using System.Collections.Generic;
using System.Text.Json;

namespace OnePF
{
    public class JSON
    {
        public Dictionary<string, object> fields = new Dictionary<string, object>();

        public string serialized
        {
            set {
                fields = new Dictionary<string, object>();
                using (JsonDocument doc = JsonDocument.Parse(value))
                    foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                        fields.Add(p.Name, p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText());
            }
        }
    }
}
