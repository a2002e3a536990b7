/*
 * Turns a drag on the lottery wheel into a spin speed for OnlineLottery.TakeSpin.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class OnlineLotterySpin : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
{
    public OnlineLottery lottery;
    private float startTime;
    private Vector3 startPos;

    public void OnPointerDown(PointerEventData eventData)
    {
        startPos = eventData.position;
        startTime = Time.time;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // берется расстояние / (время былое отжимания и текущее времени) / 100 = оптимальная скорость
        float speed = Mathf.Clamp(Vector3.Distance(startPos, eventData.position) / (Time.time - startTime) / 100f, 2f, 10f);

        // Speed is drag pixels per second divided by 100 and clamped to 2–10: 300 px in 0.5 s
        // gives 6, and 600 px in 0.2 s gives 30, which becomes 10.
        lottery.TakeSpin(speed);
    }
}
