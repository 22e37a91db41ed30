/*
 * Drives a world-space name plate for one game object: it colors and toggles a name label, shifts
 * the label vertically with a zoom factor, plays short emote animations through NGUI tweens, and
 * shows a health slider only while health is partial. Outside callers push data in through
 * SetHudName, ChangeZoomStyle, SetHealthBar, MakeEmot, StopEmot and SetRepairProgress. LateUpdate
 * then applies the flags those calls leave behind each frame. Emotes only start while the
 * UIFollowTarget on the same object reports its target visible. Every emote widget is shrunk to
 * 0.01 scale and hidden by the Reset helpers, which LateUpdate runs once on its first pass.
 */
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.Hud
{
    public class HudNamesScript : MonoBehaviour
    {
        public enum EmotType
        {
            Death,
            Smile,
            Attantion,
            Angry,
            Repair
        }

        /// <summary>
        /// Grace period in seconds that a full health bar stays on screen after the last full value
        /// arrives.
        /// </summary>
        private const float TIME_TO_HIDE_HEALTH_BAR = 0.5f;

        /// <summary>
        /// Half of the label's total vertical swing in ChangeZoomStyle: zoom 0 to 1 moves the label
        /// from base minus 20 to base plus 20.
        /// </summary>
        private float CorrectionFactor = 20;

        public UILabel NameLabel;

        public UISprite DeathEmot;

        public UnityEngine.GameObject AttantionEmot;

        public UISprite AngryEmot;

        public UISprite RepairIcon;

        public UnityEngine.GameObject RepairProgressBar;

        private bool ShowNick = true;
        /// <summary>
        /// Set by Reset, so LateUpdate performs the initial hiding of all emotes only once.
        /// </summary>
        private bool WasReset;
        /// <summary>
        /// BaseLabelY is captured on the first ChangeZoomStyle call only, so every later offset is
        /// computed from the label's starting height rather than stacking on earlier offsets.
        /// </summary>
        private bool FirstTime = true;

        public UnityEngine.GameObject healthBar;
        /// <summary>
        /// Starting at minus the grace period makes an initially full bar count as already full
        /// long enough, so it is hidden on the first LateUpdate once Time.time is above zero.
        /// </summary>
        private float timeFullHealthAchieved = -TIME_TO_HIDE_HEALTH_BAR;
        /// <summary>
        /// Transparent black, so the first SetHealthBar call with any opaque color pushes that
        /// color to the sprite.
        /// </summary>
        private Color healthBarColor = new Color(0, 0, 0, 0);
        private bool isFullHealth = true;

        public Color team_Red_Color;
        public Color team_Blue_Color;

        /// <summary>
        /// Written by the visibility callbacks and overwritten every LateUpdate from
        /// UIFollowTarget.mIsVisible; MakeEmot does nothing while it is false.
        /// </summary>
        private bool CanEmot;

        private float Correction;

        private float BaseLabelY;

        private EmotType emotType;

        private GameObject CurrentTarget;

        /// <summary>
        /// Shows or hides the label at once and records the choice, which also gates later text
        /// updates and zoom repositioning.
        /// </summary>
        public void ChangeShowNickNameState(bool state)
        {
            NGUITools.SetActive(this.NameLabel.gameObject, state);
            this.ShowNick = state;
        }

        /// <summary>
        /// Example: with a base Y of 10 and zoom 0.75, Correction is 10 + 20 * 0.25 * 2 = 20; zoom
        /// 0.5 leaves the label at its base.
        /// </summary>
        public void ChangeZoomStyle(float ZoomFactor)
        {
            float vv;
            if (FirstTime)
            {
                FirstTime = false;
                BaseLabelY = this.NameLabel.transform.localPosition.y;
            }
            vv = BaseLabelY;
            Correction = vv + CorrectionFactor * (ZoomFactor - 0.5f) * 2;
            if (ShowNick)
            {
                // The label is forced active so its transform can be moved, then the state read
                // from activeInHierarchy is written back.
                bool s = NameLabel.gameObject.activeInHierarchy;
                NGUITools.SetActive(this.NameLabel.gameObject, true);
                this.NameLabel.transform.localPosition = new Vector3(
                    this.NameLabel.transform.localPosition.x,
                    Correction,
                    this.NameLabel.transform.localPosition.z);
                NGUITools.SetActive(this.NameLabel.gameObject, s);
            }
        }

        public void SetCurrentTarget(GameObject Cobject)
        {
            this.CurrentTarget = Cobject;
        }

        public GameObject GetCurrentTarget()
        {
            return CurrentTarget;
        }

        private void OnBecameVisible()
        {
            CanEmot = true;
        }

        private void OnBecameInvisible()
        {
            CanEmot = false;
        }

        private void LateUpdate()
        {
            if (gameObject.transform.GetComponent<UIFollowTarget>().mIsVisible)
            {
                CanEmot = true;
            }
            else
            {
                CanEmot = false;
            }   
            if (!WasReset)
            {
                Reset();
            }

            // The bar is hidden when health has stayed full past the grace period or has reached
            // empty, and shown again once a value between the two arrives. Example: a full value
            // at t=10 keeps the bar visible until t passes 10.5.
            if (healthBar.activeSelf)
            {
                if (isFullHealth && Time.time > timeFullHealthAchieved + TIME_TO_HIDE_HEALTH_BAR
                    || isEmptyHealth)
                {
                    healthBar.SetActive(false);
                }
            }
            else
            {
                if (!isFullHealth && !isEmptyHealth)
                {
                    healthBar.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Text is only written while nicknames are shown, so a hidden label keeps its old text,
        /// but the color is set regardless. EnemyToAll reuses the red color, and any other team
        /// leaves the color unchanged.
        /// </summary>
        public void SetHudName(string name, Team objectTeam, bool PlayerOrNot)
        {
            if (this.ShowNick)
            {
                NGUITools.SetActive(this.NameLabel.gameObject, true);
                this.NameLabel.text = name;
            }

            if (objectTeam == Team.Red)
            {
                NameLabel.GetComponent<UILabel>().color = team_Red_Color;
            }
            else if (objectTeam == Team.Blue)
            {
                NameLabel.GetComponent<UILabel>().color = team_Blue_Color;
            }
            else if (objectTeam == Team.EnemyToAll)
            {
                NameLabel.GetComponent<UILabel>().color = team_Red_Color;
            }
        }

        /// <summary>
        /// Each tweened emote restarts its tweens from the beginning, so a repeated call replays
        /// the animation instead of continuing it. Smile has no branch and shows nothing, and
        /// Repair sets fixed scales instead of tweening.
        /// </summary>
        public void MakeEmot(EmotType emot)
        {
            if (CanEmot)
            {
                if (emot == EmotType.Death)
                {
                    NGUITools.SetActive(DeathEmot.gameObject, true);
                    DeathEmot.GetComponentInChildren<TweenScale>().enabled = true;
                    DeathEmot.transform.GetComponent<TweenScale>().ResetToBeginning();
                }
                else if (emot == EmotType.Attantion)
                {
                    NGUITools.SetActive(AttantionEmot.gameObject, true);
                    AttantionEmot.transform.GetComponent<TweenScale>().enabled = true;
                    AttantionEmot.transform.GetComponent<TweenScale>().ResetToBeginning();
                }
                else if (emot == EmotType.Angry)
                {
                    NGUITools.SetActive(AngryEmot.gameObject, true);
                    AngryEmot.GetComponentInChildren<TweenScale>().enabled = true;
                    AngryEmot.GetComponentInChildren<TweenAlpha>().enabled = true;
                    AngryEmot.transform.GetComponent<TweenScale>().ResetToBeginning();
                    AngryEmot.GetComponentInChildren<TweenAlpha>().ResetToBeginning();
                }
                else if (emot == EmotType.Repair)
                {
                    NGUITools.SetActive(RepairIcon.gameObject, true);
                    NGUITools.SetActive(RepairProgressBar.gameObject, true);
                    RepairIcon.transform.localScale = new Vector3(30, 40, 1);
                    RepairProgressBar.transform.localScale = new Vector3(1, 1, 1);
                }
            }
        }

        /// <summary>
        /// Writes straight to the slider; ResetRepair clears it back to 0.
        /// </summary>
        public void SetRepairProgress(float progress)
        {
            RepairProgressBar.GetComponent<UISlider>().value = progress;
        }

        /// <summary>
        /// Attention fades out by replaying its alpha tweens from the start instead of hiding at
        /// once, while Repair is hidden immediately. Death and Angry are not handled here.
        /// </summary>
        public void StopEmot(EmotType emot)
        {
            if (emot == EmotType.Attantion)
            {
                TweenAlpha[] tAlpha = AttantionEmot.transform.GetComponentsInChildren<TweenAlpha>();

                foreach (var tween in tAlpha)
                {
                    tween.enabled = true;
                    tween.ResetToBeginning();
                }
            }
            else if (emot == EmotType.Repair)
            {
                this.ResetRepair();
            }
        }

        /// <summary>
        /// Public completion handlers: DeathScaled enables the first TweenAlpha found on this
        /// object or its children, and the other three hide their emote through the matching reset.
        /// </summary>
        public void AttantionAlfaFinished()
        {
            this.ResetAttantion();
        }

        public void DeathScaled()
        {
            this.GetComponentInChildren<TweenAlpha>().enabled = true;
        }

        public void AlfaFinished()
        {
            this.ResetDeath();
        }

        public void AngryFinished()
        {
            this.ResetAngry();
        }

        /// <summary>
        /// Hides every emote and clears the repair slider; it can also be called from outside to
        /// clear the plate.
        /// </summary>
        public void Reset()
        {
            this.ResetDeath();
            this.ResetAttantion();
            this.ResetAngry();
            this.ResetRepair();
            WasReset = true;
        }

        private void ResetDeath()
        {
            DeathEmot.transform.localScale = new Vector3(0.01f, 0.01f, 1);
            NGUITools.SetActive(DeathEmot.gameObject, false);
        }

        private void ResetAngry()
        {
            AngryEmot.transform.localScale = new Vector3(0.01f, 0.01f, 1);
            NGUITools.SetActive(AngryEmot.gameObject, false);
        }

        private void ResetRepair()
        {
            NGUITools.SetActive(this.RepairIcon.gameObject, false);
            RepairProgressBar.GetComponent<UISlider>().value = 0;
            NGUITools.SetActive(this.RepairProgressBar.gameObject, false);
            RepairIcon.transform.localScale = new Vector3(0.01f, 0.01f, 1);
            RepairProgressBar.transform.localScale = new Vector3(0.01f, 0.01f, 1);
        }

        /// <summary>
        /// Before hiding, writes the alpha channel of each child sprite that carries a TweenAlpha
        /// back to a fixed value while keeping its RGB, undoing the fade left by StopEmot.
        /// </summary>
        private void ResetAttantion()
        {
            AttantionEmot.transform.localScale = new Vector3(0.01f, 0.01f, 1);
            TweenAlpha[] tAlpha = AttantionEmot.transform.GetComponentsInChildren<TweenAlpha>();

            foreach (var tween in tAlpha)
            {
                if (tween.transform.GetComponent<UISprite>())
                {
                    Color clr = new Color(tween.transform.GetComponent<UISprite>().color.r,
                        tween.transform.GetComponent<UISprite>().color.g,
                        tween.transform.GetComponent<UISprite>().color.b, 255);
                    tween.GetComponent<UISprite>().color = clr;
                }

            }

            NGUITools.SetActive(this.AttantionEmot.gameObject, false);
        }

        private bool isEmptyHealth = false;

        /// <summary>
        /// The value is treated as a fraction from 0 to 1, and the color is only reassigned when it
        /// differs from the last one applied. The bar is toggled later in LateUpdate from the flags
        /// set here. Example: 0.98 counts as full and restarts the grace timer, 0.0005 counts as
        /// empty, and 0.5 is partial.
        /// </summary>
        public void SetHealthBar(float value, Color color )
        {
            // If the health bar object has no UISlider, only the flags are updated.
            UISlider hBar = healthBar.GetComponent<UISlider>();
            if (hBar != null)
            {
                hBar.value = value;
                if (color != healthBarColor)
                {
                    hBar.foregroundWidget.GetComponent<UISprite>().color = color;
                    healthBarColor = color;
                }
            }

            if (value >= 0.975f) //почему не равно 1? Потому что баг на старте боя. На старте - полное здоровье но вылезание сразу не нужно
            {
                timeFullHealthAchieved = Time.time;
                isFullHealth = true; isEmptyHealth = false;
            }
            else if (value <= 0.001f)
            {
                isFullHealth = false;
                isEmptyHealth = true;
            }
            else
            {
                isFullHealth = false;
                isEmptyHealth = false;
            }
        }

    }
}
