// Stand-in for the Windows Script Host interop library: the shortcut members that
// Common.Desktop sets. The shortcut object itself comes from COM, which Mono cannot create.
namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string Arguments { get; set; }
        string Description { get; set; }
        string WorkingDirectory { get; set; }
        int WindowStyle { get; set; }
        void Save();
    }
}
