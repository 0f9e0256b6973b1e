/*
 * Shows one table: four seat profiles, bet and pot texts, sit buttons for empty seats, and normal
 * or VIP styling. SetData copies the Table's fields, clears the panel through ClearUI, fills the
 * seats, wires the buttons and picks the art. A sit or join click plays a sound, posts
 * ShowOverlay, disables the buttons, stores scene parameters for GameSceneController and sends
 * JoinTable through WSAPI.
 */
using Assets.Scripts.BaseObjects;
using UnityEngine;
using UnityEngine.UI;

namespace EvleTra
{
    public class TablePanel : MonoBehaviour
    {
        /// <summary>
        /// Seat views by side. SetData maps Seat0 to North, Seat1 to West, Seat2 to South and Seat3
        /// to East, and the sit buttons pass those same seat numbers.
        /// </summary>
        public PlayerProfile East;
        public PlayerProfile West;
        public PlayerProfile North;
        public PlayerProfile South;

        public Button EastSitButton;
        public Button WestSitButton;
        public Button SouthSitButton;
        public Button NorthSitButton;
        public Button JoinTableButton;

        public Text BetText;
        public Text PotText;

        /// <summary>
        /// The last Table given to SetData. SitTable and JoinTable send its Id, so SetData must
        /// have run before either is called.
        /// </summary>
        public Table data;
        /// <summary>
        /// Player ids of Seat0 to Seat3 from the last SetData, or an empty string when that seat is
        /// empty.
        /// </summary>
        public string seat0Id;
        public string seat1Id;
        public string seat2Id;
        public string seat3Id;

        public int id;
        public int vault;
        public int status;
        public Pot pot;
        public int roomId;

        /// <summary>
        /// Shown only for a VIP table. Every element must be assigned, because SetData calls
        /// SetActive on each one in both branches.
        /// </summary>
        public GameObject[] Decorations;
        public GameObject VipBadgeEast;
        public GameObject VipBadgeWest;
        public GameObject VipBadgeNorth;
        public GameObject VipBadgeSouth;

        public Image TableImage;
        /// <summary>
        /// Table art for non-VIP tables, drawn Sliced. A VIP table loads the viptable sprite from
        /// AssetBundleManager instead and draws it Simple.
        /// </summary>
        public Sprite NormalTableImage;

        /// <summary>
        /// Seat background sprites. A VIP table gives every seat the VIP sprite; otherwise only
        /// occupied seats whose player isVip get it.
        /// </summary>
        public Sprite NormalProfileImage;
        public Sprite VipProfileImage;

        // Use this for initialization
        void Start()
        {
        }

        private void Awake()
        {
            // Starts the panel with no seats, texts or sit buttons showing before any SetData.
            this.ClearUI();
        }

        private void OnDestroy()
        {
            // Drops the handlers SetData added, which capture this panel.
            this.EastSitButton.onClick.RemoveAllListeners();
            this.WestSitButton.onClick.RemoveAllListeners();
            this.NorthSitButton.onClick.RemoveAllListeners();
            this.SouthSitButton.onClick.RemoveAllListeners();
            this.JoinTableButton.onClick.RemoveAllListeners();
        }

        // Update is called once per frame
        void Update()
        {
        }

        /// <summary>
        /// Resets the texts and hides every profile and sit button. It leaves JoinTableButton, the
        /// VIP badges and the decorations alone, because SetData sets those in both of its
        /// branches.
        /// </summary>
        public void ClearUI()
        {
            this.BetText.text = string.Empty;
            this.PotText.text = string.Empty;

            this.East.ClearUI();
            this.West.ClearUI();
            this.North.ClearUI();
            this.South.ClearUI();

            this.East.gameObject.SetActive(false);
            this.West.gameObject.SetActive(false);
            this.North.gameObject.SetActive(false);
            this.South.gameObject.SetActive(false);

            this.EastSitButton.gameObject.SetActive(false);
            this.WestSitButton.gameObject.SetActive(false);
            this.NorthSitButton.gameObject.SetActive(false);
            this.SouthSitButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Handler for a sit button. The seat argument is the Seat index (0 to 3), and prefab is
        /// the matching side's view, which is shown at once with the local player's profile.
        /// </summary>
        public void SitTable(int seat, PlayerProfile prefab)
        {
            AudioManager.Instance.PlaySound(OKConstants.AudioType.UIButton, 0);
            Singleton<NotificationCenter>.Instance.PostNotification(this, OKConstants.NotificationType.ShowOverlay);
            // Turning off every sit button and the join button stops a second request. Only a
            // later SetData turns them back on.
            this.EastSitButton.gameObject.SetActive(false);
            this.WestSitButton.gameObject.SetActive(false);
            this.NorthSitButton.gameObject.SetActive(false);
            this.SouthSitButton.gameObject.SetActive(false);
            this.JoinTableButton.interactable = false;
            prefab.gameObject.SetActive(true);
            prefab.SetData(Singleton<ProfileViewModel>.Instance.MyProfile);
            // Stored for GameSceneController before JoinTable is sent.
            Singleton<SceneManager>.Instance.SetParam(typeof(GameSceneController), "table_id", this.data.Id);
            Singleton<SceneManager>.Instance.SetParam(typeof(GameSceneController), "seat", seat);

            Singleton<WSAPI>.Instance.JoinTable(this.data.Id);
        }

        /// <summary>
        /// Same steps as SitTable, but with no seat: only table_id is stored and no profile is
        /// shown.
        /// </summary>
        public void JoinTable()
        {
            AudioManager.Instance.PlaySound(OKConstants.AudioType.UIButton, 0);
            Singleton<NotificationCenter>.Instance.PostNotification(this, OKConstants.NotificationType.ShowOverlay);
            this.EastSitButton.gameObject.SetActive(false);
            this.WestSitButton.gameObject.SetActive(false);
            this.NorthSitButton.gameObject.SetActive(false);
            this.SouthSitButton.gameObject.SetActive(false);
            this.JoinTableButton.interactable = false;
            Singleton<SceneManager>.Instance.SetParam(typeof(GameSceneController), "table_id", this.data.Id);
            Singleton<WSAPI>.Instance.JoinTable(this.data.Id);
        }

        /// <summary>
        /// Rebuilds the panel from a Table. It can run again on the same panel, because each step
        /// below resets what an earlier call set.
        /// </summary>
        public void SetData(Table data)
        {
            this.data = data;
            this.JoinTableButton.interactable = true;
            this.seat0Id = this.data.TableSeats.Seat0 != null ? this.data.TableSeats.Seat0.Id : string.Empty;
            this.seat1Id = this.data.TableSeats.Seat1 != null ? this.data.TableSeats.Seat1.Id : string.Empty;
            this.seat2Id = this.data.TableSeats.Seat2 != null ? this.data.TableSeats.Seat2.Id : string.Empty;
            this.seat3Id = this.data.TableSeats.Seat3 != null ? this.data.TableSeats.Seat3.Id : string.Empty;
            this.id = this.data.Id;
            this.vault = this.data.Vault;
            this.pot = this.data.Pot;
            this.status = this.data.Status;
            this.roomId = this.data.RoomId;
            
            // Runs after the fields are copied and before the seats are filled, so a reused panel
            // keeps no profile or sit button from its previous table.
            this.ClearUI();
            this.BetText.text = "GİRİŞ: <color=#C0FF5BFF>" + this.data.Bet.FormatTR() + "</color>";
            this.PotText.text = "ÇANAK: <color=#C0FF5BFF>" + this.data.Pot.Value.FormatTR() + "</color>";

            // An empty seat gets its sit button only while data.Status is 0; otherwise ClearUI has
            // already hidden it. For example, Status 0 with only Seat1 taken shows the East, North
            // and South buttons.
            if (this.data.TableSeats.Seat3 != null)
            {
                this.East.SetData(this.data.TableSeats.Seat3.Profile);
            }
            else
            {
                if (this.data.Status == 0)
                    this.EastSitButton.gameObject.SetActive(true);
            }

            if (this.data.TableSeats.Seat1 != null)
            {
                this.West.SetData(this.data.TableSeats.Seat1.Profile);
            }
            else
            {
                if (this.data.Status == 0)
                    this.WestSitButton.gameObject.SetActive(true);
            }

            if (this.data.TableSeats.Seat0 != null)
            {
                this.North.SetData(this.data.TableSeats.Seat0.Profile);
            }
            else
            {
                if (this.data.Status == 0)
                    this.NorthSitButton.gameObject.SetActive(true);
            }

            if (this.data.TableSeats.Seat2 != null)
            {
                this.South.SetData(this.data.TableSeats.Seat2.Profile);
            }
            else
            {
                if (this.data.Status == 0)
                    this.SouthSitButton.gameObject.SetActive(true);
            }

            // Listeners are removed before new ones are added. Without this, each SetData would
            // stack another handler, and one click would send several joins.
            this.EastSitButton.onClick.RemoveAllListeners();
            this.WestSitButton.onClick.RemoveAllListeners();
            this.NorthSitButton.onClick.RemoveAllListeners();
            this.SouthSitButton.onClick.RemoveAllListeners();
            this.JoinTableButton.onClick.RemoveAllListeners();

            this.JoinTableButton.onClick.AddListener(() =>
            {
                this.JoinTable();
            });

            // Only the buttons turned on above get a handler. Each passes the seat index for its
            // side: 3 for East, 1 for West, 0 for North and 2 for South.
            if (this.EastSitButton.IsActive())
                this.EastSitButton.onClick.AddListener(() =>
                {
                    this.SitTable(3, this.East);
                });
            if (this.WestSitButton.IsActive())
                this.WestSitButton.onClick.AddListener(() =>
                {
                    this.SitTable(1, this.West);
                });
            if (this.NorthSitButton.IsActive())
                this.NorthSitButton.onClick.AddListener(() =>
                {
                    this.SitTable(0, this.North);
                });
            if (this.SouthSitButton.IsActive())
                this.SouthSitButton.onClick.AddListener(() =>
                {
                    this.SitTable(2, this.South);
                });

            // VIP table: all decorations, all four badges and the VIP seat sprite on every seat,
            // whether or not the seat is taken.
            if (this.data.IsVip)
            {
                for (int i = 0; i < this.Decorations.Length; i++)
                {
                    this.Decorations[i].SetActive(true);    
                }

                this.VipBadgeNorth.SetActive(true);
                this.VipBadgeSouth.SetActive(true);
                this.VipBadgeWest.SetActive(true);
                this.VipBadgeEast.SetActive(true);

                this.East.gameObject.GetComponent<Image>().sprite = this.VipProfileImage;
                this.North.gameObject.GetComponent<Image>().sprite = this.VipProfileImage;
                this.South.gameObject.GetComponent<Image>().sprite = this.VipProfileImage;
                this.West.gameObject.GetComponent<Image>().sprite = this.VipProfileImage;

                this.TableImage.sprite = Assets.Scripts.BaseObjects.Singleton<AssetBundleManager>.Instance.GetSprite("viptable");
                this.TableImage.type = Image.Type.Simple;
            }
            else
            {
                // Everything is first set to the normal look, which undoes badges and sprites left
                // by an earlier VIP table. VIP players are then marked seat by seat below.
                for (int i = 0; i < this.Decorations.Length; i++)
                {
                    this.Decorations[i].SetActive(false);
                }

                this.VipBadgeNorth.SetActive(false);
                this.VipBadgeSouth.SetActive(false);
                this.VipBadgeWest.SetActive(false);
                this.VipBadgeEast.SetActive(false);
                
                this.East.gameObject.GetComponent<Image>().sprite = this.NormalProfileImage;
                this.North.gameObject.GetComponent<Image>().sprite = this.NormalProfileImage;
                this.South.gameObject.GetComponent<Image>().sprite = this.NormalProfileImage;
                this.West.gameObject.GetComponent<Image>().sprite = this.NormalProfileImage;

                this.TableImage.sprite = this.NormalTableImage;
                this.TableImage.type = Image.Type.Sliced;
                // Seats are checked in the order North, West, South, East, matching Seat0 to
                // Seat3.
                if (this.data.TableSeats.Seat0 != null && this.data.TableSeats.Seat0.Profile.isVip)
                {
                    this.VipBadgeNorth.SetActive(true);
                    this.North.gameObject.GetComponent<Image>().sprite = this.VipProfileImage;
                }
                if (this.data.TableSeats.Seat1 != null && this.data.TableSeats.Seat1.Profile.isVip)
                {
                    this.VipBadgeWest.SetActive(true);
                    this.West.gameObject.GetComponent<Image>().sprite = this.VipProfileImage;
                }
                if (this.data.TableSeats.Seat2 != null && this.data.TableSeats.Seat2.Profile.isVip)
                {
                    this.VipBadgeSouth.SetActive(true);
                    this.South.gameObject.GetComponent<Image>().sprite = this.VipProfileImage;
                }
                if (this.data.TableSeats.Seat3 != null && this.data.TableSeats.Seat3.Profile.isVip)
                {
                    this.VipBadgeEast.SetActive(true);
                    this.East.gameObject.GetComponent<Image>().sprite = this.VipProfileImage;
                }
            }

        }
    }
}
