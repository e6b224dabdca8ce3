/*
 * Calls UpdateDisplay every time the object becomes enabled; stars and damagePercent are the
 * widgets it holds.
 */
using UnityEngine;

public class Widget_BattleResult : MonoBehaviour 
{
  public UISprite[] stars;
  public UILabel    damagePercent;

  private void OnEnable()
  {
    UpdateDisplay();
  }

  public void UpdateDisplay()
  {    
  }
}
