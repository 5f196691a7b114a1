global using Xunit;

// The program answers each area from one static ToMessage per DAL and predicts new ids with
// IDENT_CURRENT+1, so requests at the same moment can spoil each other: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
