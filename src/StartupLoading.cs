/*
 * Draws startup progress from a 0 to 1 fraction by filling the bar image, showing a whole
 * percentage and sliding the label and marker along the bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartupLoading : MonoBehaviour
{
    [SerializeField] private Text m_ProcressText;
    [SerializeField] private Image m_ProcressImage;
    [SerializeField] private Transform m_Skier;

    public void SetPercent(float percent)
    {
        m_ProcressImage.fillAmount = percent;
        m_ProcressText.text = string.Format("{0}%", (int)(percent * 100));

        // At 0.5 the label sits at x -125 and the marker at x 0, so the marker travels twice as
        // far.
        m_ProcressText.transform.localPosition = new Vector3(percent * 250 - 250, 6, 0);
        m_Skier.transform.localPosition = new Vector3(percent * 500 - 250, 6, 0);
    }

}
