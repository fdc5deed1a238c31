using Xunit;

// The add-in keeps its documents in one static cache (PresentationDom.Cache), as PowerPoint's single add-in instance does,
// and the stand-in presentations of separate tests share names: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
