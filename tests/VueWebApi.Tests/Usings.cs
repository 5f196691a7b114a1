global using Xunit;
using Xunit.Abstractions;

// The program answers each area from one static ToMessage per DAL and predicts new ids with
// IDENT_CURRENT+1, so requests at the same moment can spoil each other: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("VueWebApi.Tests.FreshDatabaseOrder", "VueWebApi.Tests")]

namespace VueWebApi.Tests;

/// <summary>
/// The test classes in a fixed order (xunit shuffles them otherwise), those whose jobs write the first
/// inspection, outsourcing, BOM and andon configuration of the fresh database first: their tests
/// see whether db/schema.sql leaves those tables as in a database in use (IDENT_CURRENT+1 ids).
/// (TK_Wrk_Record needs no such test: its first row is a step's start, which predicts no id, and a report
/// always follows one.)
/// </summary>
public class FreshDatabaseOrder : ITestCollectionOrderer
{
    private static readonly string[] First = { "QualityReportTests", "ProductModelTests", "BasicSettingTests" };

    public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections) =>
        collections.OrderBy(c => Array.FindIndex(First, f => c.DisplayName.EndsWith(f)) is var i && i >= 0 ? i : First.Length)
            .ThenBy(c => c.DisplayName, StringComparer.Ordinal);
}
