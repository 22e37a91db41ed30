/*
 * Fills one scoreboard row from a BattleStatsShort: money, stars, nickname, kills and deaths as
 * text, plus a ship sprite, then tints the text labels.
 */
using TorriRex.Model;
using TorriRex.Model.Battle;
using TorriRex.Model.Types;
using UnityClient.Configs;
using UnityClient.GUI_Scripts.Animation;
using UnityEngine;

namespace UnityClient.GUI_Scripts
{
    public class Respawn_Player_Element_Script : MonoBehaviour
    {
        [SerializeField]
        private UISprite _icon;
        [SerializeField]
        private TMPro.TextMeshPro _nickLabel;
        [SerializeField]
        private TMPro.TextMeshPro _killLabel;
        [SerializeField]
        private TMPro.TextMeshPro _deathLabel;
        [SerializeField]
        private TMPro.TextMeshPro _silverLabel;
        [SerializeField]
        private TMPro.TextMeshPro _starsLabel;


        private void SetColor(Color color)
        {
            // Alpha is forced to 1, so a passed colour like (1, 0, 0, 0.3) shows as opaque red.
            // The icon is not tinted.
            color.a = 1;
            _nickLabel.color = color;
            _killLabel.color = color;
            _deathLabel.color = color;
            _silverLabel.color = color;
            _starsLabel.color = color;
        }

        public void SetEntry(BattleStatsShort stat, Color color)
        {
            _silverLabel.text = stat.MoneyEarned.ToString();
            _starsLabel.text = stat.StarsEarned.ToString();
            _nickLabel.text = stat.Nick;
            _killLabel.text = stat.KillCount.ToString();
            _deathLabel.text = stat.DeathCount.ToString();
            _icon.spriteName = UnityConfigs.SpriteNames.GetShipSpriteName(stat.Ship);
            SetColor(color);
        }
    }
}
