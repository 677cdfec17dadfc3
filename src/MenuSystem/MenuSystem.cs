/*
 * Keeps a chain of menus in which each menu links to the one that presented it and the one it
 * presented, with MenuManager tracking the active end. PresentMenu links the new menu in and
 * switches one frame later, through the will/did hooks around Menu.Present. Pop unlinks the active
 * menu and switches at once. isPresenting stays set until Present reports completion, and back
 * presses are ignored meanwhile.
 */
namespace MenuSystem
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public abstract class Menu : MonoBehaviour
    {
        [SerializeField]
        private MenuType _type;

        [SerializeField]
        private bool _isOverlay;

        public MenuType type { get { return _type; } }
        public bool isOverlay { get { return _isOverlay; } }
        public bool isAnimating { get; private set; }
        public Menu presentingMenu { get; internal set; }
        public Menu presentedMenu { get; internal set; }

        protected IMenuManager _menuManager { get; private set; }

        internal virtual void Init(IMenuManager menuManager)
        {
            _menuManager = menuManager;
        }

        internal virtual void OnMenuWillAppear()
        {
            isAnimating = true;
            gameObject.SetActive(true);
        }

        /// <summary>
        /// A menu stays active under an overlay, so it remains visible behind it.
        /// </summary>
        internal virtual void OnMenuWillDisappear()
        {
            isAnimating = true;
            if (this.presentedMenu != null && this.presentedMenu.isOverlay)
            {
                return;
            }
            gameObject.SetActive(false);
        }

        internal virtual void OnMenuDidAppear()
        {
            isAnimating = false;
        }

        internal virtual void OnMenuDidDisappear()
        {
            isAnimating = false;
        }

        /// <summary>
        /// Pops only when no transition is running and this menu is not the root. Returning false
        /// leaves the back press unhandled.
        /// </summary>
        internal virtual bool HandleBackButton()
        {
            if (!isAnimating && _menuManager.rootMenu != this)
            {
                _menuManager.Pop();
                return true;
            }
            return false;
        }

        internal abstract void Present(System.Action onComplete);
    }

    public class MenuManager : MonoBehaviour, IMenuManager
    {
        [SerializeField]
        private Menu _rootMenu;

        public Menu rootMenu
        {
            get
            {
                return this._rootMenu;
            }
            private set
            {
                this._rootMenu = value;
            }
        }

        Dictionary<MenuType, Menu> _menus = new Dictionary<MenuType, Menu>();


        public Menu activeMenu { get; private set; }
        public bool isPresenting { get; private set; }

        /// <summary>
        /// A menu with no presenter ends the chain, so Pop does nothing there. Otherwise both links
        /// are cleared before switching, with isPop set so Present is skipped.
        /// </summary>
        public void Pop()
        {
            if (activeMenu.presentingMenu == null)
            {
                return;
            }
            var presentingMenu = activeMenu.presentingMenu;

            presentingMenu.presentedMenu = null;

            activeMenu.presentingMenu = null;

            var presentedMenu = activeMenu;

            activeMenu = presentingMenu;

            ToggleMenus(presentedMenu, presentingMenu, true);
        }

        /// <summary>
        /// Stops at the root or at any menu without a presenter, so it cannot loop past the start
        /// of the chain.
        /// </summary>
        public void PopToRoot()
        {
            while (activeMenu != rootMenu && activeMenu.presentingMenu != null)
            {
                Pop();
            }
        }

        public Menu PresentMenu(MenuType type)
        {
            // The indexer throws for a type that was never registered. The null check only catches
            // an entry that is itself null.
            var requestedMenu = _menus[type];
            var presentingMenu = this.activeMenu;
            
            if (requestedMenu == null)
            {
                return null;
            }

            // Presenting the menu that is already active returns null and changes nothing.
            if (requestedMenu == activeMenu)
            {
                return null;
            }

            if (presentingMenu != null)
            {
                presentingMenu.presentedMenu = requestedMenu;
            }

            requestedMenu.presentingMenu = this.activeMenu;

            this.activeMenu = requestedMenu;

            this.isPresenting = true;

            // The links and activeMenu change at once, but the hooks run one frame later.
            StartCoroutine(PerformAfterFrame(1, () =>
            {
                ToggleMenus(presentingMenu, requestedMenu, false, () =>
                {
                    isPresenting = false;
                });
            }));
            
            return requestedMenu;
        }

        public bool HandleBackButton()
        {
            if (isPresenting)
            {
                return false;
            }

            return activeMenu.HandleBackButton();
        }

        /// <summary>
        /// Dictionary.Add throws if two menus share a type, so each MenuType must belong to one
        /// menu.
        /// </summary>
        void InitMenus()
        {
            var menus = GetAllMenus();
          
            foreach (var menu in menus)
            {
                menu.Init(this);
                _menus.Add(menu.type, menu);
            }
        }

        void Start()
        {
            InitMenus();

            PresentMenu(rootMenu.type);
        }

        private IList<Menu> GetAllMenus()
        {
            // Passing true includes inactive menus, so menus hidden at start are registered too.
            return GetComponentsInChildren<Menu>(true);
        }

        /// <summary>
        /// Both "will" hooks run before Present, and both "did" hooks run when Present completes.
        /// On a pop, the "did" hooks run at once.
        /// </summary>
        private void ToggleMenus(Menu presentingMenu, Menu requestedMenu, bool isPop, System.Action completion = null)
        {
            if (presentingMenu != null)
            {
                presentingMenu.OnMenuWillDisappear();
            }
            requestedMenu.OnMenuWillAppear();
            
            System.Action presentAction = () =>
            {
                if (presentingMenu != null)
                {
                    presentingMenu.OnMenuDidDisappear();
                }
                requestedMenu.OnMenuDidAppear();
            };

            if (isPop)
            {
                presentAction();
            }
            else
            {
                requestedMenu.Present(() =>
                {
                    presentAction();

                    if (completion != null)
                    {
                        completion();
                    }
                });
            }
        }

        private IEnumerator PerformAfterFrame(int count, System.Action work)
        {
            for (var i = 0; i < count; ++i)
                yield return null;

            work();
        }
    }
}
