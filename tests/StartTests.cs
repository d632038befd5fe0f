/*
 * Checks that the start form opens a dataset made by the dataset form and records its name, then
 * refuses the same file and clears that name once the stored dataset name is NULL.
 */
using System.Data.SQLite;
using System.IO;
using Xunit;

namespace BioTagger.Tests
{
    public class StartTests
    {
        [Fact]
        public void OpenDatasetConnectionAcceptsCreatedDatasetAndRefusesNullName()
        {
            using (var home = new TestHome())
            using (var dataset = new FormDataset(home.Start))
            {
                TestHome.Call(dataset, "CreateDataset", "Bears");
                Assert.True(home.Start.OpenDatasetConnection(home.DatasetFile("Bears")));
                Assert.Equal("Bears", home.Start.datasetName);

                // Runs on the connection the first successful open left on the start form.
                home.Exec("UPDATE configuration SET dataset_name = NULL");
                Assert.False(home.Start.OpenDatasetConnection(home.DatasetFile("Bears")));
                Assert.Null(home.Start.datasetName);
            }
        }
    }
}
