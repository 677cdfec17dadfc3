/*
 * Skin shop grid in which each skin has a permanent empty slot under the grid layout, but only a
 * 24-button window (8 rows of 3) holds pooled buttons. Start loads the skin list, ownership and
 * selected skin, computes the row count, creates all slots and fills the first window.
 * OnScrollRect then returns the buttons of rows leaving the window to the pool and fills rows
 * entering it, with tempMin as the first filled row. Tapping a button runs BuySkin, which selects
 * an owned skin or spends stars on a locked one. The star label follows both the ui pool's star
 * group and the UPDATE_STAR event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Entitas;
using BrataRen.Framework.SceneAttach;
using BrataRen.Framework.Bridge;

public class SkinShopMenu : MenuSystem.Menu
{
    /// <summary>
    /// Button tints for the selected skin and for all others.
    /// </summary>
    private Color unSelectedColor = new Color32(57, 55, 47, 255);
    private Color selectedColor = new Color32(61, 215, 46, 255);
    private Color UnlockedButtonColor = new Color32(236, 235, 230, 0);
    
    public Button ButtonPrefab;
    public GameObject GridLayout;
    public Button BackToHome;
    
    public Text StarText;
    public ScrollRect scrollRect;
    private SkinGenerator skinGenerator;
    private SkinSaveData savedSkinData;
    private List<GameObject> buttonComponents;

    /// <summary>
    /// Skins per row, set in Init.
    /// </summary>
    private int rowSize;
    /// <summary>
    /// Number of rows of skins, set in Init.
    /// </summary>
    private int columnSize;
    /// <summary>
    /// Index of the highlighted skin, loaded from CURRENT_SKIN_KEY.
    /// </summary>
    private int selectedSkin;

    /// <summary>
    /// Buttons held at once; divided by rowSize this gives an 8-row window.
    /// </summary>
    private int activateButtonCount = 24;

    /// <summary>
    /// First row that currently holds buttons.
    /// </summary>
    private int tempMin = 0;
    private void Awake()
    {
        buttonComponents = new List<GameObject>();

        BackToHome.onClick.AddListener( OnBackToHomeButton );
        scrollRect.onValueChanged.AddListener( OnScrollRect );
    }

    private void Start()
    {
        EventBridge<GameEvent>.AddListener(GameEvent.UPDATE_STAR,UpdateStar);

        skinGenerator = GameServices.GetSkinManager().GetSkinGenerator();
        savedSkinData = GameServices.GetSkinManager().GetSavedSkinData();
        selectedSkin = GameServices.GetDB().GetInt(GameConfig.CURRENT_SKIN_KEY,0);
        // Init must run first, because rowSize and columnSize feed the window indices, and the
        // slots must exist before InitializeButtons parents buttons into them.
        Init();
        InitializeButtonComponents();
        // tempMin is 0 here, so this fills skins 0 to 23.
        InitializeButtons(tempMin*rowSize,(tempMin*rowSize) + activateButtonCount);
    }

    void Init()
    {
        rowSize = 3;
        // Rounded up, so with 25 skins this gives 9 rows and the scroll window reaches the last
        // partial row.
        columnSize = (skinGenerator.skinData.Length + rowSize - 1) / rowSize;
    }

    private void OnStarChanged(Group group, Entity entity, int index, IComponent component)
    {
        StarText.GetComponent<AnimatedText>().SetInt((entity.star.value));
    }

    void OnScrollRect(Vector2 value)
    {
        // First visible row from scroll position, where y=1 is the top. With 30 skins: 10 rows,
        // scaled by 10-4=6 and capped at 10-8=2 rows; at 0 when every row fits in the window.
        int count = (int)Mathf.Clamp((1 - value.y) * (columnSize -(activateButtonCount/rowSize/2)),0, Mathf.Max(0, columnSize - (activateButtonCount/rowSize)));
        // Scrolling down example: moving from row 0 to row 2 returns skins 0..5 and fills skins
        // 24..29. Equal values change nothing.
        if( tempMin < count )
        {
            // Scrolling down: release rows that left the top, then fill the rows new to the
            // window, also after a jump of more than a window.
            ReturnButtons(tempMin*rowSize,Mathf.Min(count, tempMin + (activateButtonCount/rowSize))*rowSize);
            InitializeButtons(Mathf.Max(tempMin + (activateButtonCount/rowSize), count)*rowSize,((count) + (activateButtonCount/rowSize))*rowSize);
            tempMin = count;
        }
        else if ( tempMin > count )
        {
            // Scrolling up from row 2 to row 0 returns skins 24..29 and fills skins 0..5; from row
            // 10 to row 0, the Max and Min make this return rows 10..17 and fill rows 0..7 without
            // overlap.
            ReturnButtons(Mathf.Max(count + (activateButtonCount/rowSize), tempMin)*rowSize,((tempMin) + (activateButtonCount/rowSize))*rowSize);
            InitializeButtons(count*rowSize,Mathf.Min(tempMin, count + (activateButtonCount/rowSize))*rowSize);
            tempMin = count; 
        } 
    }

    void InitializeButtonComponents()
    {
        for( int i = 0; i<skinGenerator.skinData.Length; i++)
        {
            // Empty slots give the grid its full height, so the scroll range covers every skin,
            // and each skin keeps its position while its button is pooled.
            GameObject component = new GameObject("Button Component"+i);
            component.AddComponent<RectTransform>();
            component.transform.SetParent(GridLayout.transform);
            component.transform.localScale = Vector3.one;
            buttonComponents.Add(component);
       }

       StartCoroutine(SetOffset());
    }

    IEnumerator SetOffset()
    {
        // Waits one frame after the slots are added, then jumps to the top; y = 1 is the top edge.
        yield return null;

        GridLayout.GetComponentInParent<ScrollRect>().normalizedPosition = new Vector2(0,1);

    }

    void BuySkin(int index)
    {
        // Owned skins are only selected, and nothing is charged.
        if( savedSkinData.savedData[index])
        {
            //Eskiyi sıfırla
            SelectSkin(index);
            FloatingTextManager.CreateFloatingText("Skin selected", buttonComponents[index].gameObject.transform.position + new Vector3(0,1.1f,0), 0.9f, 0, 1.5f, new Vector2(180,60), null, Color.black);
        }
        else
        {
            // The price is compared against the star count stored in the DB.
            int starCount = GameServices.GetDB().GetInt(GameConfig.STAR_KEY, 0);
            int price = skinGenerator.skinData[index].price;
            if( starCount >= price )
            {
                GameServices.GetAudio().PlayTEffectType(Effect.SKIN_PURCHASED);
                            
                starCount	-=	price;
                
                // The new count goes to the ui pool's star entity.
                Pools.ui.starEntity.ReplaceStar(starCount);
                GameServices.GetSkinManager().SetSkin(index);
                // UnLockButton only swaps visuals, because the button already has a BuySkin
                // listener.
                UnLockButton(buttonComponents[index].GetComponentInChildren<Button>(), index);
                SelectSkin(index);
                
                // Two analytics events are sent: the skin buy and the star spend.
                Dictionary <string, string> parameters = new Dictionary<string, string>(); 
                parameters.Add("e_type","buy");
                parameters.Add("id", index.ToString());
                parameters.Add("price", price.ToString());
                GameServices.GetAnalytics().TrackEvent(GameConfig.ANALYTICS__SKIN, parameters);
                
                Dictionary <string, string> parameters2 = new Dictionary<string, string>(); 
                parameters2.Add("e_type","spend");
                parameters2.Add("amount",price.ToString());
                parameters2.Add("type","skin");
                GameServices.GetAnalytics().TrackEvent(GameConfig.ANALYTICS__ECONOMY, parameters2);
                
                FloatingTextManager.CreateFloatingText("Skin purchased", buttonComponents[index].gameObject.transform.position + new Vector3(0,1.1f,0), 0.9f, 0, 1.5f, new Vector2(200,60), null, Color.black);
            }
            else
            {
                // This text is placed higher than the other two.
                FloatingTextManager.CreateFloatingText("Not enough stars", buttonComponents[index].gameObject.transform.position + new Vector3(0,1.35f,0), 0.9f, 0, 1.5f, new Vector2(200,60), null, Color.black);
            }
        }
    }

    void SelectSkin(int index)
    {
        // The old selection's slot may hold no active button when its row is outside the window,
        // so its tint is reset only when one is found.
        if(buttonComponents[selectedSkin].GetComponentInChildren<Button>() != null)
        {
            buttonComponents[selectedSkin].GetComponentInChildren<Button>().GetComponent<Image>().color = unSelectedColor;
        }
        buttonComponents[index].GetComponentInChildren<Button>().GetComponent<Image>().color = selectedColor;
        // Written at once, so Start reloads it as the highlight.
        GameServices.GetDB().SetInt(GameConfig.CURRENT_SKIN_KEY, index, true);
        selectedSkin = index;
    }


    private void UpdateStar(Dictionary<string,object> parameters)
    {
        StarText.GetComponent<AnimatedText>().SetInt(((int)parameters["star"]));
    }

    void InitializeButtons(int startIndex, int finishIndex)
    {
        // The last window may reach past the last skin.
        for( int i = startIndex; i<finishIndex && i<skinGenerator.skinData.Length; i++)
        {
            // A skin shows unlocked only when savedData has its id set to true; a missing id
            // counts as locked.
            if(savedSkinData.savedData.ContainsKey(skinGenerator.skinData[i].id))
            {
                if(savedSkinData.savedData[skinGenerator.skinData[i].id])
                {
                    SetButton(i, false);
                }
                else
                {
                    SetButton(i, true);
                }
            }
            else
            {
                SetButton(i, true);
            }

            // Pooled buttons keep their old tint, so every filled button is tinted here.
            if(i == selectedSkin)
            {
                buttonComponents[i].GetComponentInChildren<Button>().GetComponent<Image>().color = selectedColor;
            }
            else
            {
                buttonComponents[i].GetComponentInChildren<Button>().GetComponent<Image>().color = unSelectedColor;
            }
        }
    }

    void ReturnButtons(int startIndex, int finishIndex)
    {
        for(int i = startIndex; i < finishIndex && i < skinGenerator.skinData.Length; i++)
        {
            Button component = buttonComponents[i].GetComponentInChildren<Button>();
            // Listeners are cleared before pooling, so a reused button does not also call BuySkin
            // for its previous skin.
            component.onClick.RemoveAllListeners();
            ObjectPool.GetInstance().ReturnObject(component.gameObject, "skinButton");
        }
    }

    void SetButton(int index, bool locked)
    {
        Button button = ObjectPool.GetInstance().GetObject("skinButton").GetComponent<Button>();
        button.transform.SetParent(buttonComponents[index].transform);
        // Pooled objects carry their previous transform, so scale and position are reset to sit at
        // the slot's centre.
        button.transform.localScale = Vector3.one;
        button.transform.localPosition = Vector3.zero;
        button.gameObject.SetActive(true);

        if(locked)
        {
            LockedButton(button, index);
        }
        else
        {
            UnLockedButton(button, index);
        }
    }

    void UnLockedButton(Button button, int index)
    {
        // Child 0 is the skin image; children 1 to 4 form the locked overlay, and child 4 holds
        // the price Text.
        button.transform.GetChild(0).gameObject.SetActive(true);
        button.transform.GetChild(0).GetComponent<Image>().sprite = skinGenerator.skinData[index].sprite;
        
        button.transform.GetChild(1).gameObject.SetActive(false);
        button.transform.GetChild(2).gameObject.SetActive(false);
        button.transform.GetChild(3).gameObject.SetActive(false);
        button.transform.GetChild(4).gameObject.SetActive(false);

        // index is a parameter, so each lambda keeps its own skin index.
        button.onClick.AddListener(()=>
        {
            BuySkin(index);
        });
    }

    void LockedButton(Button button, int index)
    {
        button.transform.GetChild(0).gameObject.SetActive(false);
        
        button.transform.GetChild(1).gameObject.SetActive(true);
        button.transform.GetChild(2).gameObject.SetActive(true);
        button.transform.GetChild(3).gameObject.SetActive(true);
        button.transform.GetChild(4).gameObject.SetActive(true);
        button.transform.GetChild(4).GetComponent<Text>().text = skinGenerator.skinData[index].price.ToString();
        
        button.onClick.AddListener(()=>
        {
            BuySkin(index);
        });
    }

    void UnLockButton(Button button, int index)
    {
        // Same visuals as UnLockedButton, without adding a listener.
        button.transform.GetChild(0).gameObject.SetActive(true);
        button.transform.GetChild(0).GetComponent<Image>().sprite = skinGenerator.skinData[index].sprite;
        
        button.transform.GetChild(1).gameObject.SetActive(false);
        button.transform.GetChild(2).gameObject.SetActive(false);
        button.transform.GetChild(3).gameObject.SetActive(false);
        button.transform.GetChild(4).gameObject.SetActive(false);
    }

    private void OnBackToHomeButton()
    {
        GameServices.GetAudio().PlayTEffectType(Effect.UI_TAP);
		
        SendUIEvent("home");
        _menuManager.Pop();
    }

	internal override void OnMenuWillAppear ()
    {
        base.OnMenuWillAppear();
        // Subscribed when shown and removed in OnMenuDidDisappear, so repeated appearances do not
        // stack handlers; the label is set right away from the current value.
        Pools.ui.GetGroup( UiMatcher.Star ).OnEntityAdded += OnStarChanged;
        StarText.text = Pools.ui.star.value.ToString();
    }

    internal override void OnMenuDidAppear ()
    {
        base.OnMenuDidAppear();
    }

    internal override void Present (Action onComplete)
    {
        onComplete();
    }

    internal override void OnMenuDidDisappear ()
    {
        Pools.ui.GetGroup( UiMatcher.Star ).OnEntityAdded -= OnStarChanged;
        base.OnMenuDidDisappear();
    }

    public void SendUIEvent (string str)
    {
        var parameters = new Dictionary<string, string> {
            { "type", str }
        };

        GameServices.GetAnalytics().TrackEvent(GameConfig.ANALYTICS__UI, parameters);
    }

    private void OnDestroy() 
    {
        // The UPDATE_STAR listener is added in Start and stays until here.
        EventBridge<GameEvent>.RemoveListener(GameEvent.UPDATE_STAR, UpdateStar);
        
        BackToHome.onClick.RemoveListener( OnBackToHomeButton );
    }
}
