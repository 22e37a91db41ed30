/*
 * Premium purchase panel built on ItemsPanel. After the base Awake, each offer component is given
 * the offer type at the same index, so _entryTypes must hold at least as many items as _entries.
 * Opening and closing the panel are reported to StatManager. UpdatePanel also refreshes each
 * entry's affordability styling.
 */
using TorriRex.Model.Config;
using UnityEngine;
using UnityClient.Managers;

namespace UnityClient.GUI_Scripts.Garage
{

    internal class BuyPremiumPanel : ItemsPanel<PremiumOffer, BuyPremiumComponent>
    {
        protected override void Awake()
        {
            base.Awake();

            for(int i = 0; i < _entries.Length; i++)
            {
                _entries[i].Set(_entryTypes[i]);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            StatManager.OnOpenPanel(StatManager.PanelType.PremiumPanel);
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            StatManager.OnClosePanel(StatManager.PanelType.PremiumPanel);
        }

        public override void UpdatePanel()
        {
            base.UpdatePanel();
            // Entry refresh is skipped while _entries is null, so only the base update runs then.
            if(_entries != null)
            {
                foreach(var entry in _entries)
                {
                    entry.UpdateComponent();
                }
            }
        }
    }
}
