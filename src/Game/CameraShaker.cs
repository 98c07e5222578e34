using UnityEngine;

namespace ColorCrunch.Game
{
    /// <summary>
    /// Jolts its transform by a random offset that dies away, back to where it started.
    /// </summary>
    public class CameraShaker : MonoBehaviour
    {
        public float DecayPerSecond;

        Vector3 origin;
        float shakeAmount;

        void Awake()
        {
            origin = transform.position;
        }

        void Update()
        {
            shakeAmount = Mathf.Clamp(shakeAmount - DecayPerSecond * Time.deltaTime, 0f, float.MaxValue);
            transform.position = origin + new Vector3(Random.Range(-shakeAmount, shakeAmount), Random.Range(-shakeAmount, shakeAmount), 0f);
        }

        public void Shake(float amount)
        {
            shakeAmount = amount;
        }
    }
}
