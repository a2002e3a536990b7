using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Cover in the online battle: one fighter at a time holds it (LockFence) and stands at its
/// selector; shots at a sitting fighter mostly hit the fence instead, until it breaks.
/// </summary>
public class OnlineBattleFence : MonoBehaviour
{
    public GameObject selector;
    public Slider hpSlider;
    public ParticleSystem hitParticle;
    public float health = 300f;

    [HideInInspector]
    public bool isLocked;
    [HideInInspector]
    public OnlineBattleSurv surv;

    void Start()
    {
        hpSlider.minValue = 0;
        hpSlider.maxValue = health;
        hpSlider.value = health;
    }

    public void LockFence()
    {
        isLocked = true;
        selector.SetActive(false);
    }

    public void FreeFence()
    {
        isLocked = false;
        surv = null;
        selector.SetActive(true);
    }

    /// <summary>
    /// hitX is where the fighter behind it stands; the splinters fly there. A broken fence leaves
    /// its fighter in the open.
    /// </summary>
    public void TakeDamage(float damageHit, float hitX)
    {
        health -= damageHit;
        hpSlider.value = health;
        hitParticle.transform.position = new Vector3(hitX, transform.position.y, transform.position.z);
        hitParticle.Emit(Random.Range(3, 8));
        if (health <= 0f)
        {
            if (surv != null)
            {
                surv.fence = null;
            }
            Destroy(gameObject);
        }
    }
}
