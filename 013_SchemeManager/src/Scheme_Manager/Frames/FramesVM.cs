/*
 * An empty class with only a parameterless constructor and no state.
 */
namespace Scheme_Manager.Frames
{
    class FramesVM
    {
        public FramesVM() { }
    }
}
