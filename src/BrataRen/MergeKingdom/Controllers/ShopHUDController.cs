/*
 * Wires the top-bar shop button to switch the GUI to the "shop_popup" state. It also listens to
 * the static ObjectFactory.OnCreateGridEntity event: each time a treasury entity is created, it
 * pushes the current soft-currency amount to the UI. The finalizer removes the subscription.
 */
using UnityEngine.UI;
using BrataRen.Framework.Services;
using Entitas;
using BrataRen.Framework.GUI;
using BrataRen.Framework.IsoMath;
using BrataRen.MergeKingdom.Controllers.Grid;
using BrataRen.MergeKingdom.Data;
using System;
using BrataRen.MergeKingdom.Tracker;

namespace BrataRen.MergeKingdom.Controllers

{
    public class ShopHUDController
    {
        private DataProvider dataProvider;
        private GramGUI gramGUI;
        private Button shopButton;
        
        public ShopHUDController()
        {
            dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
            gramGUI = ServiceLocator.Instance.GetService<GramGUI>();
            GramGUIPanelView topBarView = gramGUI.GetPanelView("top_bar");
            shopButton = topBarView.GetView<GramGUIButtonView>("shopButton").button;
            shopButton.onClick.AddListener(OpenShop);
        
            // The event is static, so this handler stays registered until the finalizer runs.
            ObjectFactory.OnCreateGridEntity += UpdateSoftCurrCap;
        }

        ~ShopHUDController()
        {
            ObjectFactory.OnCreateGridEntity -= UpdateSoftCurrCap;
        }

        private void UpdateSoftCurrCap(Entity entity)
        {
            // Only TREASURY entities trigger the update; other created entities are ignored.
            if (entity.gameObject.type.Equals(GameObjectType.TREASURY))
            {
                UIDataContext.SetAvailableSoftCurr(dataProvider.GetSoftCurrency());
            }
        }

        private void OpenShop()
        {
            gramGUI.ChangeState("shop_popup");
        }
    }
}
