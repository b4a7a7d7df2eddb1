/*
 * Button bar on the result screen. Init builds the buttons once through AddUI, which loads the
 * Town button and then the subclass buttons via LoadButtons, and shows Town on every call.
 * LoadButton instantiates a common or price prefab under this object and sets its name, click
 * handler, icon and label. Button clicks reach the caller through ChangeScene and onChangeScene.
 * Reset hides every child.
 */
using System;
using UnityEngine;
using UI_Result;
using JalroRio;

namespace UI_Result.SelectMenu
{
    public abstract class SelectMenu_Base : MonoBehaviour
    {
        protected enum ButtonType
        {
            /// <summary>
            /// 일반
            /// </summary>
            Common,
            /// <summary>
            /// 유료
            /// </summary>
            Price,
        }

        /// <summary>
        /// 아이콘 타입
        /// </summary>
        protected enum IconType
        {
            Home,
            Map,
            PVP,
            Retry,
            Search,
            Next,
        }

        public Action<GameMain.SCENE, object[]> onChangeScene;

        private GameObject m_objTown;

        public virtual void Init(UIResult_Manager.BattleMode mode, UIResult_Manager.BattleResult result)
        {
            // A null m_objTown marks that the buttons have not been built yet, so they are created
            // only once.
            if (m_objTown == null)
                AddUI();

            m_objTown.SetActive(true);
        }

        protected abstract void LoadButtons();
        
        /// <summary>
        /// Hides every child, Town included; Init shows only Town again, so other buttons stay
        /// hidden unless an override activates them.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < transform.childCount; ++i)
            {
                transform.GetChild(i).gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 버튼 추가
        /// </summary>
        public void AddUI()
        {
            m_objTown = LoadButton(ButtonType.Common, "btnTown", new EventDelegate(OnClickTown), IconType.Home, 170078);
            this.LoadButtons();
        }
        /// <summary>
        /// 버튼 로드
        /// </summary>
        protected GameObject LoadButton(ButtonType button_type, string object_name, EventDelegate onClick, IconType icon_type, int string_key)
        {
            // 로드 패스 생성
            string path;
            // Price uses the btnPrice prefab; any other type uses btnCommon.
            switch (button_type)
            {
                case ButtonType.Price:
                    path = "Result/SelectMenu/btnPrice";
                    break;
                default:
                    path = "Result/SelectMenu/btnCommon";
                    break;
            }

            // If the prefab is not found, nothing is created and null is returned.
            GameObject reference = ResourceLoader.GetPrefab(ResourceLoader.DATA.UI, path) as GameObject;
            if (reference != null)
            {
                #region 버튼 생성
                reference = Instantiate(reference);
                reference.transform.parent = transform;
                // The clone is placed at the parent's origin with unit scale.
                reference.transform.localPosition = Vector3.zero;
                reference.transform.localScale = Vector3.one;
                reference.name = object_name;

                UIButton btn = reference.GetComponent<UIButton>();
                if (btn != null)
                {
                    // 버튼 함수 등록
                    EventDelegate.Set(btn.onClick, onClick);
                }

                UISprite imgIcon = UITool.FindComponent<UISprite>(reference, "imgIcon");
                if (imgIcon != null)
                {
                    // The icon name comes from the enum name, e.g. IconType.Retry gives
                    // "Icon_Result_Retry".
                    imgIcon.spriteName = string.Format("Icon_Result_{0}", icon_type.ToString());
                }

                UILabel lblLabel = UITool.FindComponent<UILabel>(reference, "lblLabel");
                if (lblLabel != null)
                {
                    lblLabel.text = GlobalFunction.GetString(string_key);
                }

                #endregion
                
            }
            return reference;
        }

        /// <summary>
        /// 타운으로 이동
        /// </summary>
        private void OnClickTown()
        {
            // The click is ignored when the tutorial check returns false.
            if (UITutorialManager.ClickUIButton() == false)
                return;
            ChangeScene(GameMain.SCENE.LOBBY);
        }

        protected void ChangeScene(GameMain.SCENE target_scene, params object[] args)
        {
            // With no subscriber the request is dropped.
            if (onChangeScene != null)
                onChangeScene(target_scene, args);
        }
    }
}
