/*
 * Holds the UI references for one row of the results report.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReportItem : MonoBehaviour
{
    public Image rankImage;
    public Text rankValue;
    public Image trophy;
    public Text nickname;
    public Text score;
    public Text snatch;
    public Text kill;
}
