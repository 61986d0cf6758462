using SeldeVia.StrategyMonitor.Tests;

namespace SeldeVia.StrategyMonitor.Resources.Tests;

/// <summary>
/// The user settings file lives under HOME: every test here runs one at a time in a
/// <see cref="TempHome"/>.
/// </summary>
[CollectionDefinition(nameof(HomeFolderCollection), DisableParallelization = true)]
public sealed class HomeFolderCollection : ICollectionFixture<TempHome>;
