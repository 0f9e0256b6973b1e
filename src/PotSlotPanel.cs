/*
 * Runs a slot-machine reel for a seven-day reward popup. SetLayout builds one tile per possible
 * reward, stacked 200 units apart, and Update scrolls them downward, wrapping tiles back to the
 * top. Nothing moves until ActivateSlot supplies the winning index and popup. Speed eases down to
 * a floor of 200; at that floor, once the winning tile sits near centre on the required turn, the
 * reel stops and the popup shows the reward once.
 */
using System.Collections.Generic;
using EvleTra;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.BaseObjects;
public class PotSlotPanel : MonoBehaviour
{
    public List<RectTransform> SlotItems;
    public float speed;
    public int WonPot;
    Vector2 top, middle, bottom;
    public SevenDayPupop Popup;
    public int curPot;
    bool lastMove;
    bool isDecided;
    public int TurnCount;
    public int CurrentTurn;
    public RectTransform Area;
    public GameObject SlotItem;
    public Text TitleText;
    List<ItemPossibilites> _allItems;
    public Sprite CoinSprite, GemSprite;
    bool _active = false;
    /// <summary>
    /// index is used directly as SlotItems[WonPot] in Update, so it must be a valid tile index.
    /// </summary>
    public void ActivateSlot(int index, SevenDayPupop _popup)
    {
        Popup = _popup;
        WonPot = index;
        _active = true;
    }
    void Start()
    {
        speed = 10000.0f;
        top = new Vector2(0, 200f);
        middle = new Vector2(0, 0);
        bottom = new Vector2(0, -200f);
        TurnCount = 1;
        SlotItems = new List<RectTransform>();
        SetLayout();
    }
    void SetLayout()
    {
        // Reads the seventh reward state, so the data must hold at least seven states.
        _allItems = Singleton<ProfileViewModel>.Instance.MyProfile.SevenDayData.states_data.state_rewards[6].item_possibilities;
        // Each tile adds 200 before placing, so three rewards sit at -200, 0 and 200.
        float _start = -400.0f;
        for (int i = 0; i < _allItems.Count; i++)
        {
            ItemPossibilites _item = _allItems[i];
            _start += 200f;
            GameObject _go = Instantiate(SlotItem, Area.transform);

            _go.GetComponent<RectTransform>().transform.localPosition = new Vector3(0, _start, 0);
            // Tiles are square, one fifth of the screen height.
            _go.GetComponent<RectTransform>().sizeDelta = new Vector3(Screen.height / 5f, Screen.height / 5f);

            if (_item.type == "coin") { _go.GetComponent<Image>().sprite = CoinSprite; }
            else if (_item.type == "gem") { _go.GetComponent<Image>().sprite = GemSprite; }
            else if (_item.type == "item")
            {
                _go.GetComponent<Image>().sprite = Singleton<AssetBundleManager>.Instance.GetSprite("item_" + (_item.item as Item).Id);
            }
            SlotItems.Add(_go.GetComponent<RectTransform>());
        }
    }
    void Update()
    {
        if (!_active)
            return;

        if (!lastMove)
        {
            for (int i = 0; i < SlotItems.Count; i++)
            {

                // The stop check runs only at the 200 floor. The break leaves the remaining tiles
                // unmoved for this frame, so the reel halts where it is.
                if (speed == 200.0f && !lastMove)
                {
                    if (SlotItems[WonPot].anchoredPosition.y < 20f)
                    {
                        if (SlotItems[WonPot].anchoredPosition.y > -20f)
                        {
                            if (CurrentTurn == TurnCount)
                            {
                                lastMove = true;
                                break;
                            }

                        }
                    }
                }

                SlotItems[i].Translate(Vector3.down * Time.deltaTime * speed);
                // A tile within 20 units of centre sets the title, so the label follows whichever
                // reward passes the middle.
                if (SlotItems[i].anchoredPosition.y < 20f)
                {
                    if (SlotItems[i].anchoredPosition.y > -20f)
                    {
                        if (_allItems[i].type == "coin")
                        {
                            TitleText.text = _allItems[i].amount + " ALTIN";
                        }
                        else if (_allItems[i].type == "gem")
                        {
                            TitleText.text = _allItems[i].amount + " ELMAS";
                        }
                        else if (_allItems[i].type == "item")
                        {
                            TitleText.text = _allItems[i].count + " " + (_allItems[i].item as Item).Title;
                        }
                    }

                }

                // A tile that drops past -250 is placed 200 above the previous list entry, and
                // tile 0 goes above the last one. This keeps the spacing even as the reel loops.
                if (SlotItems[i].transform.localPosition.y <= -250f)
                {
                    int nextIndex = 0;
                    if (i == 0)
                    {
                        nextIndex = SlotItems.Count - 1;
                    }
                    else
                    {
                        nextIndex = i - 1;
                    }
                    SlotItems[i].transform.localPosition = new Vector2(SlotItems[i].transform.localPosition.x, SlotItems[nextIndex].transform.localPosition.y + 200f);
                    curPot = i;
                    // Counts passes of the winning tile only at floor speed. With TurnCount set to
                    // 1 in Start, the reel stops after one such pass.
                    if (curPot == WonPot && speed == 200.0f)
                    {
                        CurrentTurn++;
                    }
                }

            }

            // Eases speed toward zero but clamps it at 200, which the exact-equality checks above
            // depend on.
            speed = Mathf.Max(iTween.FloatUpdate(speed, 0, 0.5f), 200.0f);
        }

        // isDecided makes ShowReward fire only once.
        if (!isDecided && lastMove == true)
        {
            lastMove = true;
            isDecided = true;
            Popup.ShowReward();
        }
    }
}
