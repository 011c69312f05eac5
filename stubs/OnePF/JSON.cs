// Stand-in for OnePF.JSON (OpenIAB's small JSON class): `serialized` parses a flat JSON object into `fields`.
// The parsing is System.Text.Json's. A string value is kept as its text; any other value as it is written.
using System.Collections.Generic;
using System.Text.Json;

namespace OnePF
{
    public class JSON
    {
        public Dictionary<string, object> fields = new Dictionary<string, object>();

        public string serialized
        {
            get { return JsonSerializer.Serialize(fields); }
            set
            {
                var options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
                fields = new Dictionary<string, object>();
                using (var doc = JsonDocument.Parse(value, options))
                {
                    foreach (var property in doc.RootElement.EnumerateObject())
                    {
                        var v = property.Value;
                        fields[property.Name] = v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
                    }
                }
            }
        }
    }
}
