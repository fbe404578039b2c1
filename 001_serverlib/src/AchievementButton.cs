using UnityEngine;

/// <summary>
/// The board's button that shows the stars this mission has earned so far.
/// </summary>
public class AchievementButton : MonoBehaviour
{
   void OnMouseDown()
   {
      AppUi ui = AppUi.Find();
      FindObjectOfType<AchievementPanel>().Show(Achievements.Instance.ComputeAchievements(ui.game), false, () => {});
   }
}
