using System;
using System.IO;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Norrovia.Management.Marketing.Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Norrovia.Management.Marketing.Tests
{
    internal static class TestHost
    {
        // The example's admin over the example's host data, changed where a test needs it, with a Files
        // folder of its own that holds the reports folder Campaigns and its report Opens.xml.
        internal static Admin Start(Action<JObject> change = null)
        {
            var data = JObject.Parse(File.ReadAllText("host.json"));
            // The change edits the data before it is serialized, so the admin sees it; null keeps
            // the data as read.
            change?.Invoke(data);
            // A fresh random folder per call keeps tests from sharing files.
            var files = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(files, "System/OMC/Marketing reports/Campaigns"));
            File.WriteAllText(Path.Combine(files, "System/OMC/Marketing reports/Campaigns/Opens.xml"), "<Report />");
            return new Admin(data.ToString(), files, XElement.Parse("<Area><DefaultAction Url=\"/Admin/Module/OMC/Default.aspx\" /></Area>"));
        }

        internal static string Id(string path) => MarketingNavigator.GetNodeIdFromPath(path);

        // The model of a modal result that closed the dialog.
        internal static JToken Submitted(string output)
        {
            var result = JObject.Parse(output);
            // Any other event fails the test before the model is read.
            Assert.Equal("Submitted", (string)result["Event"]);
            return result["Model"];
        }
    }
}
