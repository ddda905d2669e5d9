/*
 * Builds and drives a two-level product browser, with categories in one drag view and the products
 * of the focused category in another, all built from the toolbox's product resource set.
 * InitLogicObjects is a coroutine that clears and rebuilds the category and product logic objects.
 * It loads icons through a cache with default fallbacks, and fills m_ProductNodeMapping from each
 * category's position to its products' indexes in m_ProductNodes. InitCategoryViews then fills the
 * category view, and SetCategoryFocus swaps the product view's contents. The product view reports
 * focus changes to OnProductFocus, which forwards the chosen node to the product page.
 * RefreshNodeStats and RefreshNodeStat set node status from activation and download state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using ResourceManager;
using ActivateInfo;
using CustomUI;
using Object = UnityEngine.Object;

namespace StartScene.Production
{
	public class ProductTreeManager : MonoBehaviour
	{
		//Region UI
		public NonLoopDragContentsClass m_CategoryView;
		
		public NonLoopDragContentsClass m_ProductView;
		
		public ImageAssetBundlePackageInfo m_DefulatCategoryRes;
		
		public ImageAssetBundlePackageInfo m_DefulatProductNodeRes;
		
		public ProductPage1 m_ProductManagerPage;
		
		//Region data
		public SpecialUserClass m_SpecialUser;
		
		/// <summary>
		/// Position in m_Categorys of the focused category, or -1 when none; OnProductFocus treats
		/// any out-of-range value as no focus.
		/// </summary>
		private int m_FocusCategoryIndex = -1;
		
		private List<ProductCategoryLogicClass> m_Categorys = new List<ProductCategoryLogicClass>();
		
		private List<ProductNodeLogicClass> m_ProductNodes = new List<ProductNodeLogicClass>();
		
		/// <summary>
		/// Key is a category's position in m_Categorys (0 to Count-1), not its product ID; value
		/// lists indexes into m_ProductNodes sorted by product display index, e.g. {0: [2, 0], 1:
		/// [1]}.
		/// </summary>
		private Dictionary<int, List<int>> m_ProductNodeMapping = new Dictionary<int, List<int>>();
		
		/// <summary>
		/// Icon packages keyed by icon resource ID; only successful loads are stored, so default
		/// images are never cached.
		/// </summary>
		private Dictionary<string, ImageAssetBundlePackageInfo> m_AllImgRes = new Dictionary<string, ImageAssetBundlePackageInfo>();
		
		/// <summary>
		/// Index into m_ProductNodes (not the position inside the focused category), or -1 when
		/// nothing is focused.
		/// </summary>
		private int m_CurrentFocusProductNode = -1;
		//Endregion
		
		void Awake()
		{
			m_CurrentFocusProductNode = -1;
		}

		// Use this for initialization
		void Start ()
		{
			m_ProductView.SetFocusAction(OnProductFocus);
		}
		
		// Update is called once per frame
		void Update ()
		{
		
		}
		
		void OnDestroy()
		{
			// Runs before the callback is removed, so the page is told about the null product
			// before the logic objects are destroyed.
			ClearAllLogicObjects();
			m_ProductView.SetFocusAction(null);
		}
		//Endregion

		//Region producttreestuff
		
		///<summary>
		///1 : button enable
		///otherwise : button disable
		///</summary>
		public void SetNodeUpperRightButtonStat(int stat)
		{
			// A stat of 1 enables the button on every node; any other value, including 0 or
			// negatives, disables it.
			for(int i=0; i<m_ProductNodes.Count; i++)
			{
				if( stat == 1 )
				{
					m_ProductNodes[i].NodeURButtonStat = ProductNodeLogicClass.NodeUpperRightButtonStat.enable;
				}
				else
				{
					m_ProductNodes[i].NodeURButtonStat = ProductNodeLogicClass.NodeUpperRightButtonStat.disable;
				}
			}
		}
		
		///<summary>
		///remove all product node from view
		///refresh product category node view
		///change node mapping
		///add node back
		///</summary>
		public void SetCategoryFocus(int index)
		{
			// Out-of-range indexes are ignored, and refocusing the current category leaves the
			// product view untouched.
			if(index<0 || index>=m_Categorys.Count) return;
			int nodeindex = -1;
			if(index != m_FocusCategoryIndex)
			{
				if(m_FocusCategoryIndex>=0 && m_FocusCategoryIndex<m_Categorys.Count)
				{
					m_Categorys[m_FocusCategoryIndex].SetOff();
				}
				m_FocusCategoryIndex = index;
				m_ProductView.ClearSubContent();
				// Layout values are taken from the newly focused category, so each category can
				// space its products differently.
				m_ProductView.m_CenterOffset = m_Categorys[index].SubItemPosOffset;
				m_ProductView.m_ContentDistance = m_Categorys[index].SubItemDistance;
				for(int i=0; i<m_ProductNodeMapping[m_FocusCategoryIndex].Count; i++)
				{
					nodeindex = m_ProductNodeMapping[m_FocusCategoryIndex][i];
					// Set before the node is added, so the view sees the category's rolling scale.
					m_ProductNodes[nodeindex].DisableScale = m_Categorys[index].SubItemRollingScale;
					m_ProductView.AddSubContent(m_ProductNodes[nodeindex], false);
				}
				// All nodes are added first and the view finalized once, with 0 here where
				// InitCategoryViews passes its requested default index.
				m_ProductView.FinishAddSubContent(0);
			}
		}
		
		/// <summary>
		/// Resets both focus indexes and empties both views; with no categories it returns leaving
		/// them empty. The product view stays empty until SetCategoryFocus runs.
		/// </summary>
		public void InitCategoryViews(int defaultfocuscategoryindex)
		{
			m_CurrentFocusProductNode = -1;
			m_FocusCategoryIndex = -1;
			m_CategoryView.ClearSubContent();
			m_ProductView.ClearSubContent();
			if(m_Categorys.Count < 1) return;
			m_Categorys[0].SetOn();
			for(int i=0; i<m_Categorys.Count; i++)
			{
				m_CategoryView.AddSubContent(m_Categorys[i], false);
			}
			m_CategoryView.FinishAddSubContent(defaultfocuscategoryindex);
		}
		
		public void DownloadFailed()
		{
			m_ProductManagerPage.DownloadFailedNotice();
		}
		
		///<summary>
		///Remove all logic node
		///Alow re build later
		///Dont forget to remove all.
		///</summary>
		private void ClearAllLogicObjects()
		{
			// Clears the page's current product and the focus index before any node is destroyed.
			OnProductFocus(-1);
			
			// Clearing the mapping lets a later InitLogicObjects add keys 0, 1, … again without
			// duplicate-key errors.
			m_ProductNodeMapping.Clear();
			
			for(int i=0; i<m_Categorys.Count; i++)
			{
				Object.Destroy(m_Categorys[i]);
			}
			m_Categorys.Clear();
			
			for(int i=0; i<m_ProductNodes.Count; i++)
			{
				Object.Destroy(m_ProductNodes[i]);
			}
			m_ProductNodes.Clear();
			
			m_CurrentFocusProductNode = -1;
			
			m_FocusCategoryIndex = -1;
			m_CategoryView.ClearSubContent();
			m_ProductView.ClearSubContent();
		}
		
		/// <summary>
		/// The index is a position within the focused category's list. For example, with category 1
		/// focused and mapping[1] = [4, 2], index 1 selects m_ProductNodes[2]; negative or
		/// too-large indexes send null to the page.
		/// </summary>
		private void OnProductFocus(int index)
		{
			if(index<0 || m_FocusCategoryIndex<0 || m_FocusCategoryIndex>=m_Categorys.Count)
			{
				m_CurrentFocusProductNode = -1;
				m_ProductManagerPage.OnChangeProduct(null);
				return;
			}
			if(index >= m_ProductNodeMapping[m_FocusCategoryIndex].Count)
			{
				m_CurrentFocusProductNode = -1;
				m_ProductManagerPage.OnChangeProduct(null);
				return;
			}
			m_CurrentFocusProductNode = m_ProductNodeMapping[m_FocusCategoryIndex][index];
			m_ProductManagerPage.OnChangeProduct(m_ProductNodes[m_CurrentFocusProductNode]);
		}
		
		/// <summary>
		/// Writes into the shared result object rather than returning. It checks the cache first,
		/// then the image info manager, then loads. A missing info or a null load yields the
		/// category or product default chosen by bCategory, so a failing ID is retried on every
		/// call.
		/// </summary>
		private IEnumerator GetImgRes(bool bCategory, string id, ImageAssetLoadResult result)
		{
			if(m_AllImgRes.ContainsKey(id))
			{
				result.m_ImgPak = m_AllImgRes[id];
				yield break;
			}
			ImageResInfo info = Singleton<Toolbox>.Instance.m_ImageResInfoManager.GetImgResInfo(id);
			if(info == null)
			{
				result.m_ImgPak = (bCategory)?(m_DefulatCategoryRes):(m_DefulatProductNodeRes);
				yield break;
			}
			yield return StartCoroutine(info.LoadResource(this, result));
			if(result.m_ImgPak != null)
			{
				m_AllImgRes.Add(id, result.m_ImgPak);
			}
			else
			{
				result.m_ImgPak = (bCategory)?(m_DefulatCategoryRes):(m_DefulatProductNodeRes);
			}
		}
		
		/// <summary>
		/// Works in three passes over the same resource set. The first collects distinct parent
		/// categories and sorts them by display index. The second creates one category logic per
		/// sorted ID. The third creates one node per product and files it under its category's
		/// position. Yields spread the work across frames.
		/// </summary>
		public IEnumerator InitLogicObjects()
		{
			ImageAssetLoadResult result = new ImageAssetLoadResult();
			
			ClearAllLogicObjects();
			
			ProductInfo info = null;
			ProductInfo info2 = null;
			
			// First maps category ID to display index for sorting, then is cleared and reused to
			// map category ID to its position in m_Categorys.
			Dictionary<int, int> categoryset = new Dictionary<int, int>();
			categoryset.Clear();
			List<int> tempcat = new List<int>();
			tempcat.Clear();
			
			foreach(KeyValuePair<int, ProductResSet> kvp in Singleton<Toolbox>.Instance.m_AllProductResSet)
			{
				info = Singleton<Toolbox>.Instance.m_ProductInfoManager.GetProduct(kvp.Key);
				
				if(info.m_CategoryID >= 0 && info.m_Type == ProductInfoType.product)
				{
					info2 = Singleton<Toolbox>.Instance.m_ProductInfoManager.GetProduct(info.m_CategoryID);
					if(info2 == null)
					{
						continue;
					}
					if(info2.m_Type != ProductInfoType.category)
					{
						continue;
					}
					if(!categoryset.ContainsKey(info2.ID))
					{
						categoryset.Add(info2.ID, info2.m_DisplayIndex);
						tempcat.Add(info2.ID);
					}
				}
			}
			
			// Ascending by display index: categories with indexes 3 and 1 end up ordered 1, 3.
			tempcat.Sort(delegate(int a, int b)
			                     {
				return categoryset[a] - categoryset[b];
			});
			
			categoryset.Clear();
			
			yield return null;
			
			for(int i=0; i<tempcat.Count; i++)
			{
				ProductCategoryLogicClass logic = ScriptableObject.CreateInstance<ProductCategoryLogicClass>();
				
				yield return StartCoroutine(GetImgRes(true, Singleton<Toolbox>.Instance.m_ProductInfoManager.GetProduct(tempcat[i]).m_IconResID, result));
				
				logic.Init(result.m_ImgPak, false);
				// A loaded package that the logic rejects is replaced with the default category
				// image.
				if(!logic.IsImgResValid())
				{
					logic.Init(m_DefulatCategoryRes, false);
				}
				m_Categorys.Add(logic);
				// Count-1 equals i here, because m_Categorys and the mapping keys grow together.
				logic.PostInit(this, m_Categorys.Count-1);
				
				m_ProductNodeMapping.Add(i, new List<int>());
				
				categoryset.Add(tempcat[i], i);
			}
			
			yield return null;
			
			List<int> nodedisplayindex = new List<int>();
			nodedisplayindex.Clear();
			int tempcount = 0;
			
			foreach(KeyValuePair<int, ProductResSet> kvp in Singleton<Toolbox>.Instance.m_AllProductResSet)
			{
				info = Singleton<Toolbox>.Instance.m_ProductInfoManager.GetProduct(kvp.Key);
				// Same filter as the first pass, so every product reaching categoryset[info2.ID]
				// has its category registered.
				if(info.m_CategoryID >= 0 && info.m_Type == ProductInfoType.product)
				{
					info2 = Singleton<Toolbox>.Instance.m_ProductInfoManager.GetProduct(info.m_CategoryID);
					if(info2 == null)
					{
						continue;
					}
					if(info2.m_Type != ProductInfoType.category)
					{
						continue;
					}
					
					ProductNodeLogicClass pnode = ScriptableObject.CreateInstance<ProductNodeLogicClass>();
					
					yield return StartCoroutine(GetImgRes(false, info.m_IconResID, result));
					
					pnode.Init(info.ID, result.m_ImgPak, m_ProductManagerPage);
					if(!pnode.IsImgResValid())
					{
						pnode.Init(info.ID, m_DefulatProductNodeRes, m_ProductManagerPage);
					}
					// Kept parallel to m_ProductNodes: nodedisplayindex[k] is the display index of
					// node k, used by the final sort.
					nodedisplayindex.Add(info.m_DisplayIndex);
					m_ProductNodes.Add(pnode);
					m_ProductNodeMapping[categoryset[info2.ID]].Add(m_ProductNodes.Count-1);
					
					tempcount++;
					// Gives up a frame after every five nodes, on top of any frames GetImgRes
					// spends loading.
					if(tempcount >= 5)
					{
						tempcount = 0;
						yield return null;
					}
				
				}
			}
			
			yield return null;
			
			for(int i=0; i<tempcat.Count; i++)
			{
				// Orders each category's node indexes by product display index, so the view order
				// follows display index rather than resource-set enumeration order.
				m_ProductNodeMapping[i].Sort(delegate(int a, int b)
				                             {
					return nodedisplayindex[a] - nodedisplayindex[b];
				});
				yield return null;
			}
			
		}
		//Endregion
		
		//Region Actived product stat refresh

		///<summary>
		///call this when already activated
		///</summary>
		public void RefreshNodeStat(ProductDownloadHelper downloadhelper, ProductNodeLogicClass node)
		{
			// Checks run in a fixed order: activation, then whether the product is required, then
			// resource state. The early returns skip RefreshNodeText.
			ActivateStat activatestat = m_SpecialUser.GetProductActivationStat(node.ProductID);
			//no activate or waiting or disable
			if(activatestat != ActivateInfo.ActivateStat.Activated)
			{
				node.NodeStat = ProductNodeLogicClass.ProductNodeStat.NotPurchase;
				return;
			}
			
			bool IsProductRequired = Singleton<Toolbox>.Instance.m_ProductInfoManager.IsProductRequired(node.ProductID);
			//we are not given this product, only marked for activate
			//so no need to refresh download stat
			if(!IsProductRequired)
			{
				node.ChangeStat(ProductNodeLogicClass.ProductNodeStat.NotDownload);
				return;
			}
			
			ProductResSet.ResourceStat stat = downloadhelper.RefreshProductStat(node.ProductID, Singleton<Toolbox>.Instance.m_AllProductResSet);
			//this product is given to device, and already update to date
			//so just use ready stat, since device is readt at any time after activate
			if(stat == ProductResSet.ResourceStat.PendingUpdate)
			{
				node.ChangeStat(ProductNodeLogicClass.ProductNodeStat.HasUpdate);
			}
			else if(stat == ProductResSet.ResourceStat.Ready || stat == ProductResSet.ResourceStat.UpdateError)
			{
				node.NodeStat = ProductNodeLogicClass.ProductNodeStat.Ready;
			}
			else
			{
				node.ChangeStat(ProductNodeLogicClass.ProductNodeStat.NotDownload);
			}
			
			m_ProductManagerPage.RefreshNodeText();
		}
		
		public IEnumerator RefreshNodeStats(ProductDownloadHelper downloadhelper)
		{
			// Activation states are fetched once for all nodes; a product missing from the
			// dictionary is treated as not purchased.
			Dictionary<int, ActivateStat> actinfos = new Dictionary<int, ActivateStat>();
			m_SpecialUser.GetProductActivationStats(actinfos);
			
			ProductResSet.ResourceStat stat = ProductResSet.ResourceStat.Ready;
			for(int i=0; i<m_ProductNodes.Count; i++)
			{
				// Computed for every node before the activation checks, so the helper is asked
				// about unpurchased products too.
				stat = downloadhelper.RefreshProductStat(m_ProductNodes[i].ProductID, Singleton<Toolbox>.Instance.m_AllProductResSet);
				if(!actinfos.ContainsKey(m_ProductNodes[i].ProductID))
				{
					m_ProductNodes[i].NodeStat = ProductNodeLogicClass.ProductNodeStat.NotPurchase;
					continue;
				}
				if(actinfos[m_ProductNodes[i].ProductID] != ActivateInfo.ActivateStat.Activated)
				{
					m_ProductNodes[i].NodeStat = ProductNodeLogicClass.ProductNodeStat.NotPurchase;
					continue;
				}
				
				//not meaning this product is required by device,
				//present action when bi is really in action
				bool IsProductRequire = Singleton<Toolbox>.Instance.m_ProductInfoManager.IsProductRequired(m_ProductNodes[i].ProductID);
				if(!IsProductRequire)
				{
					m_ProductNodes[i].ChangeStat(ProductNodeLogicClass.ProductNodeStat.NotDownload);
					continue;
				}
				
				if(stat == ProductResSet.ResourceStat.PendingUpdate)
				{
					downloadhelper.RefreshProductResRef(m_ProductNodes[i].ProductID, Singleton<Toolbox>.Instance.m_AllProductResSet);
					m_ProductNodes[i].ChangeStat(ProductNodeLogicClass.ProductNodeStat.HasUpdate);
				}
				else if(stat == ProductResSet.ResourceStat.Ready || stat == ProductResSet.ResourceStat.UpdateError)
				{
					downloadhelper.RefreshProductResRef(m_ProductNodes[i].ProductID, Singleton<Toolbox>.Instance.m_AllProductResSet);
					m_ProductNodes[i].NodeStat = ProductNodeLogicClass.ProductNodeStat.Ready;
				}
				else
				{
					m_ProductNodes[i].ChangeStat(ProductNodeLogicClass.ProductNodeStat.NotDownload);
				}
				// Only nodes that reach the resource-state branch yield a frame; nodes skipped by
				// continue are processed in the same frame.
				yield return null;
			}
			
			m_ProductManagerPage.RefreshNodeText();
			
			bool hasupdate = false;
			int nodeindex = 0;
			for(int i=0; i<m_Categorys.Count; i++)
			{
				hasupdate = false;
				for(int j=0; j<m_ProductNodeMapping[i].Count; j++)
				{
					nodeindex = m_ProductNodeMapping[i][j];
					// A category is flagged when any of its nodes is HasUpdate, Updating or
					// PendingUpdate; the scan stops at the first match.
					if(m_ProductNodes[nodeindex].NodeStat == ProductNodeLogicClass.ProductNodeStat.HasUpdate
					|| m_ProductNodes[nodeindex].NodeStat == ProductNodeLogicClass.ProductNodeStat.Updating
					|| m_ProductNodes[nodeindex].NodeStat == ProductNodeLogicClass.ProductNodeStat.PendingUpdate)
					{
						hasupdate = true;
						break;
					}
				}
				m_Categorys[i].HasUpdate = hasupdate;
				yield return null;
			}
		}
		//Endregion
	}
}
