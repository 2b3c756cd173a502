// Stand-ins for two Unity assets the game uses: the cakeslice outline effect (cakeslice.Outline)
// and the SleekRender post-processing (SleekRender). Not the assets: only what the game calls.
using UnityEngine;

namespace cakeslice
{
    public class Outline : Behaviour
    {
        int index;

        public int color
        {
            get => index;
            set
            {
                if (index != value) Host.Log($"{gameObject.name} outline color {value}");
                index = value;
            }
        }
    }
}

namespace SleekRender
{
    public class SleekRenderSettings : ScriptableObject { }

    public class SleekRenderPostProcess : MonoBehaviour
    {
        SleekRenderSettings current;

        public SleekRenderSettings settings
        {
            get => current;
            set
            {
                current = value;
                Host.Log("post-process settings " + value.name);
            }
        }
    }
}
