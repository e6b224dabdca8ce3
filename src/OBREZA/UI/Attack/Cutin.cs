using UnityEngine;
using System.Collections;

namespace OBREZA.UI.Attack
{
    /// <summary>
    /// The hero cut-in of a battle: DisplayHero shows the hero's picture on the scene's cut-in view,
    /// HideAfterStay hides it after stay seconds of real time (game time may be stopped meanwhile).
    /// </summary>
    public class Cutin : MonoBehaviour
    {
        static Cutin instance;

        public GameObject view;
        public UI2DSprite heroSprite;
        public float stay = 1f;

        void Awake()
        {
            instance = this;
        }

        public static void DisplayHero(HeroInstance hero, bool flag)
        {
            if (instance == null)
                return;
            instance.heroSprite.sprite2D = hero.definition.LoadMainSprite();
            instance.view.SetActive(true);
        }

        public static void HideAfterStay()
        {
            if (instance != null)
                instance.StartCoroutine(instance.Hide());
        }

        IEnumerator Hide()
        {
            yield return new WaitForSeconds(stay);
            view.SetActive(false);
        }
    }
}
