using Xunit;

// The test classes run one after another. Under Mono, the configuration system and the user settings store are not
// safe across threads: two classes reading a configuration section (the JSON serializer's, the user settings) for the
// first time at once fail with "Item has already been added", and SettingConfigure.SettingConf is one store for the
// process. The two host tests share port 3721 too.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
