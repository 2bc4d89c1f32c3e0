// Stands in for the Vungle video-advert plug-in: no advert is ever shown, so OnAdvertEnd is never raised.
public class VungleController : UnityEngine.MonoBehaviour
{
    public static event System.Action<bool> OnAdvertEnd;
}
