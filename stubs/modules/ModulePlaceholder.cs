// Stand-in for the timestamp modules PDFTimestampTypeA.exe, HGTimeStamp.exe and SyncTS64.dll,
// which are the maker's binaries and can't be had here. TimestampSupport's build compiles
// this file once for each of them, with the file version that the diagnosis checks; it does
// nothing when run.
static class ModulePlaceholder
{
    static int Main()
    {
        return 0;
    }
}
