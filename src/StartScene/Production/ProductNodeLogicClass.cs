/*
 * Holds the state of one product node as a ScriptableObject shared with its display component,
 * which polls NodeStat, IsButtonInteractable and NodeURButtonStat each frame. Init supplies the
 * id, image resource and IProductManagerInterf. Callers then move the state through ChangeStat,
 * SetPending, ReleasePending and SetProgress. Clicks from the display arrive through OnButtonClick
 * and are forwarded to the manager. Activation and deletion run as coroutines hosted on the
 * manager's parent, since a ScriptableObject has no StartCoroutine, and the click lock is released
 * once they finish.
 */
using UnityEngine;
using System.Collections;
using ResourceManager;
using WebCommModule;
using WebExchangeDataModule;
using System.Collections.Generic;
using ActivationInfoModule;

namespace StartScene.Production {
    public class ProductNodeLogicClass : ScriptableObject {
        ImageAssetBundlePackageInfo m_ImgRes;
        int m_ID;
        /// <summary>
        /// Init does not set this field, so it reads as Ready, the enum's zero value, until
        /// ChangeStat or NodeStat assigns it.
        /// </summary>
        ProductNodeStat m_Stat;
        NodeUpperRightButtonStat m_NodeURButtonStat;
        float m_Progress;
        float m_DisableScale = 1f;
        /// <summary>
        /// Click lock, cleared by OnButtonClick and set again when the triggered action completes.
        /// </summary>
        bool m_ButtonInteractable = true;

        IProductManagerInterf m_ProductManager;

        public enum ProductNodeButtonAction : int {
            CenterButton = 0,
            UpperRightButton = 1
        };

        public enum ProductNodeStat : int {
            Ready = 0,
            HasUpdate = 1,
            NotDownload = 2,
            NotPurchase = 3,
            Downloading = 4,
            Updating = 5,
            PendingDownload = 6,
            PendingUpdate = 7,
            Unknown = 8
        };
        public enum NodeUpperRightButtonStat : int {
            enable = 0,
            disable = 1
        };

        //Through the resources to load the image element
        public Texture GetImg() {
            if(m_ImgRes == null) {
                return null;
            }
            // Texture index 0 is the node image. IsImgResValid checks the array lengths this class
            // reads.
            return m_ImgRes.m_Textures[0];
        }

        /// <summary>
        /// The three params read m_VecValues entries 0, 1 and 2, falling back to Vector4.zero when
        /// the resource or the entry is missing.
        /// </summary>
        public Vector4 ImgPosParams {
            get{
                if(m_ImgRes == null) {
                    return Vector4.zero;
                }
                if(m_ImgRes.m_VecValues.Length < 1) {
                    return Vector4.zero;
                }
                return m_ImgRes.m_VecValues[0];
            }
        }

        public Vector4 CenterButtonPosParams {
            get {
                if(m_ImgRes == null) {
                    return Vector4.zero;
                }
                if(m_ImgRes.m_VecValues.Length < 2) {
                    return Vector4.zero;
                }
                return m_ImgRes.m_VecValues[1];
            }
        }

        public Vector4 UpperRightButtonPosParams {
            get {
                if(m_ImgRes == null) {
                    return Vector4.zero;
                }
                if(m_ImgRes.m_VecValues.Length < 3) {
                    return Vector4.zero;
                }
                return m_ImgRes.m_VecValues[2];
            }
        }

        public bool IsImgResValid() {
            if(m_ImgRes == null) {
                return false;
            }
            if(m_ImgRes.m_Textures.Length < 1) {
                return false;
            }
            if(m_ImgRes.m_VecValues.Length < 3) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Clicks are locked until the action finishes; asynchronous activate and delete unlock in
        /// their coroutines, the synchronous queue and cancel unlock at once, as does a click that
        /// matches no state.
        /// </summary>
        public void OnButtonClick(int buttonindex) {
            if(!m_ButtonInteractable) {
                return;
            }
            m_ButtonInteractable = false;
            // For the center button, NotPurchase starts activation and HasUpdate or NotDownload
            // queues a download through the manager.
            if(buttonindex == (int)ProductNodeButtonAction.CenterButton) {

                if(m_Stat == ProductNodeStat.NotPurchase) {
                    ActivateProduct();
                }
                else if(m_Stat == ProductNodeStat.HasUpdate || m_Stat == ProductNodeStat.NotDownload) {
                    m_ProductManager.AddDownloadProduct(this);
                    m_ButtonInteractable = true;
                }
                else {
                    m_ButtonInteractable = true;
                }
            }
            else {
                // Any index other than 0 counts as the upper-right button: HasUpdate or Ready
                // deletes the content, and a running or pending transfer is cancelled.
                if(m_Stat == ProductNodeStat.HasUpdate || m_Stat == ProductNodeStat.Ready) {
                    DeleteProduct();
                }
                else if(m_Stat == ProductNodeStat.Downloading ||
                          m_Stat == ProductNodeStat.Updating ||
                          m_Stat == ProductNodeStat.PendingDownload ||
                          m_Stat == ProductNodeStat.PendingUpdate) {
                    m_ProductManager.CancelDownloadProduct(this);
                    m_ButtonInteractable = true;
                }
                else {
                    m_ButtonInteractable = true;
                }
            }
        }

        public bool IsButtonInteractable {
            get {
                return m_ButtonInteractable;
            }
        }

        public void Init(int id, ImageAssetBundlePackageInfo imgres, IProductManagerInterf manager) {
            m_ID = id;
            m_ImgRes = imgres;
            m_NodeURButtonStat = NodeUpperRightButtonStat.disable;

            m_ProductManager = manager;
        }

        public int ProductID {
            get {
                return m_ID;
            }
        }

        public float DownloadProgress {
            get {
                return m_Progress;
            }
        }

        public float DisableScale {
            get {
                return m_DisableScale;
            }
            set {
                m_DisableScale = value;
            }
        }

        public void SetProgress(float percent) {
            // The first progress report moves a waiting or pending node into Updating or
            // Downloading. The progress value is stored whatever the state.
            if(m_Stat == ProductNodeStat.HasUpdate ||
                     m_Stat == ProductNodeStat.PendingUpdate) {
                m_Stat = ProductNodeStat.Updating;
            }
            if(m_Stat == ProductNodeStat.NotDownload ||
                     m_Stat == ProductNodeStat.PendingDownload) {
                m_Stat = ProductNodeStat.Downloading;
            }
            m_Progress = percent;
        }

        public void SetPending() {
            // SetPending and ReleasePending are an inverse pair, HasUpdate to PendingUpdate and
            // NotDownload to PendingDownload and back; other states stay as they are.
            if(m_Stat == ProductNodeStat.HasUpdate) {
                m_Stat = ProductNodeStat.PendingUpdate;
            }
            if(m_Stat == ProductNodeStat.NotDownload) {
                m_Stat = ProductNodeStat.PendingDownload;
            }
        }

        public void ReleasePending() {
            if(m_Stat == ProductNodeStat.PendingUpdate) {
                m_Stat = ProductNodeStat.HasUpdate;
            }
            if(m_Stat == ProductNodeStat.PendingDownload) {
                m_Stat = ProductNodeStat.NotDownload;
            }
        }

        public void ChangeStat(ProductNodeStat stat) {
            // A pending node stays pending. For example, a PendingDownload node told NotDownload
            // stays PendingDownload, and told HasUpdate becomes PendingUpdate. Every other
            // combination replaces the state outright.
            if( (m_Stat == ProductNodeStat.PendingDownload || m_Stat == ProductNodeStat.PendingUpdate) &&
                    (stat == ProductNodeStat.NotDownload || stat == ProductNodeStat.HasUpdate)) {
                if(stat == ProductNodeStat.NotDownload) {
                    m_Stat = ProductNodeStat.PendingDownload;
                }
                else if(stat == ProductNodeStat.HasUpdate) {
                    m_Stat = ProductNodeStat.PendingUpdate;
                }
            }
            else {
                m_Stat = stat;
            }
        }

        public ProductNodeStat NodeStat {
            get{ return m_Stat; }
            // This setter bypasses the pending rules in ChangeStat.
            set{ m_Stat = value; }
        }

        public NodeUpperRightButtonStat NodeURButtonStat {
            get { return m_NodeURButtonStat; }
            set { m_NodeURButtonStat = value; }
        }

        void ActivateProduct() {
            m_ProductManager.GetParent().StartCoroutine(ActivateProductCoroutine());
        }

        IEnumerator ActivateProductCoroutine() {
            // Yielding on the nested StartCoroutine waits for the manager's activation to finish
            // before the click lock is released.
            yield return m_ProductManager.GetParent().StartCoroutine(m_ProductManager.ActivateProduct(this));
            m_ButtonInteractable = true;
        }

        void DeleteProduct() {
            m_ProductManager.GetParent().StartCoroutine(DeleteProductCoroutine());
        }

        IEnumerator DeleteProductCoroutine() {
            // Deletion follows the same pattern: the lock stays held until DeleteProductContent
            // completes.
            yield return m_ProductManager.GetParent().StartCoroutine(m_ProductManager.DeleteProductContent(this));
            m_ButtonInteractable = true;
        }

        public void GetText(List<string> textarray) {
            // The list is cleared first, so a missing product leaves it empty. Otherwise it holds
            // the name, the description and then any update strings.
            textarray.Clear();
            ProductInfo pinfo = Singleton<Toolbox>.Instance.m_ProductInfoManager.GetProduct(ProductID);
            if(pinfo == null) {
                return;
            }
            textarray.Add(pinfo.m_Name);
            textarray.Add(pinfo.m_Desc);

            if(Singleton<Toolbox>.Instance.m_AllProductResSet.ContainsKey(ProductID)) {
                // Update-related states pass 1 to CopyUpdateStrings and all other states pass 0.
                // Products without an entry in m_AllProductResSet get no extra strings.
                if(NodeStat == ProductNodeStat.HasUpdate ||
                         NodeStat == ProductNodeStat.PendingUpdate ||
                         NodeStat == ProductNodeStat.Updating) {
                    Singleton<Toolbox>.Instance.m_AllProductResSet[ProductID].CopyUpdateStrings(textarray, 1, Singleton<Toolbox>.Instance.m_ProductInfoManager);
                }
                else {
                    Singleton<Toolbox>.Instance.m_AllProductResSet[ProductID].CopyUpdateStrings(textarray, 0, Singleton<Toolbox>.Instance.m_ProductInfoManager);
                }
            }
        }
    }
}
