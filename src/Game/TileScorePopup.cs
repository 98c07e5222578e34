/*
 * Floating score text that fades out linearly and is destroyed after a fixed lifetime.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ColorCrunch.Game
{
public class TileScorePopup : MonoBehaviour
{
    public Text Text;
    public float TimeToFade;
    public float TimeToDie;

    float timePassed;

    void Awake()
    {
        Destroy(gameObject, TimeToDie);
    }

    void Update()
    {
        timePassed += Time.deltaTime;

        // Alpha falls from 1 to 0 over TimeToFade seconds; the RGB channels are unchanged.
        Text.color = new Color(Text.color.r, Text.color.g, Text.color.b, 1f - timePassed / TimeToFade);
    }
}
}
