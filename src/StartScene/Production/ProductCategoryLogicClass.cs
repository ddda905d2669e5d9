/*
 * Holds the model behind one product category: its image resource package, on/off state, index and
 * owning ProductTreeManager, plus a HasUpdate flag that the view polls. The package's arrays are
 * read at fixed positions, and each accessor returns null or zero when the package or the entry is
 * missing. IsImgResValid checks that every position these accessors use exists. Init supplies the
 * resource and initial state, and PostInit must also run before SetOn, which reports the
 * category's index to the tree manager.
 */
using UnityEngine;
using UnityEngine.UI;
using ResourceManager;


namespace StartScene.Production
{
    public class ProductCategoryLogicClass : ScriptableObject
    {
        #region 私有域变量定义
        private ImageAssetBundlePackageInfo m_ImgRes;
        private bool m_bState;
        /// <summary>
        /// Stays -1 until PostInit supplies the index that SetOn passes to SetCategoryFocus.
        /// </summary>
        private int m_Index = -1;
        private bool m_bHasUpdate;
        private ProductTreeManager m_TreeManager;
        #endregion 私有域变量定义

        public void PostInit( ProductTreeManager treemanager, int index)
        {
            m_Index = index;
            m_TreeManager = treemanager;
        }

        public void Init( ImageAssetBundlePackageInfo imgres, bool InitState )
        {
            m_bState = InitState;
            m_ImgRes = imgres;
        }

        public Texture GetImg(int index)
        {
            if (m_ImgRes == null)
            {
                return null;
            }
            // Out-of-range indices return null instead of throwing; the category display asks for
            // 0 and 1.
            if ( ( index<0) || (index >= m_ImgRes.m_Textures.Length))
            {
                return null;
            }
            return (m_ImgRes.m_Textures[index]);
        }

        public Vector2 ClickSize
        {
            get
            {
                if (m_ImgRes == null)
                {
                    return Vector2.zero;
                }
                if(m_ImgRes.m_VecValues.Length < 1)
                {
                    return Vector2.zero;
                }

                // Only x and y of the first vector are used, as the clickable size.
                return new Vector2(m_ImgRes.m_VecValues[0].x, m_ImgRes.m_VecValues[0].y);
            }
        }

        public Vector4 ImgPosParams
        {
            get
            {
                if (m_ImgRes == null)
                {
                    return Vector4.zero;
                }
                if (m_ImgRes.m_VecValues.Length < 2)
                {
                    return Vector4.zero;
                }

                // Packs the size in x and y and the local position in z and w.
                return (m_ImgRes.m_VecValues[1]);
            }
        }

        public Vector4 NoticeIconPosParams
        {
            get
            {
                if(m_ImgRes == null )
                {
                    return Vector4.zero;
                }
                if(m_ImgRes.m_VecValues.Length < 3)
                {
                    return Vector4.zero;
                }

                return( m_ImgRes.m_VecValues[2] );
            }
        }

        public float SubItemDistance
        {
            get
            {
                if (m_ImgRes == null)
                {
                    return 0f;
                }
                if (m_ImgRes.m_FloatValues.Length < 1)
                {
                    return 0f;
                }

                return( m_ImgRes.m_FloatValues[0] );
            }
        }

        public float SubItemRollingScale
        {
            get
            {
                if (m_ImgRes == null)
                {
                    return 0f;
                }
                if (m_ImgRes.m_FloatValues.Length < 2)
                {
                    return 0f;
                }

                return (m_ImgRes.m_FloatValues[1]);
            }
        }

        public float SubItemPosOffset
        {
            get
            {
                if (m_ImgRes == null)
                {
                    return 0f;
                }
                if (m_ImgRes.m_FloatValues.Length < 3)
                {
                    return 0f;
                }

                return (m_ImgRes.m_FloatValues[2]);
            }
        }

        public bool IsImgResValid()
        {
            if (m_ImgRes == null)
            {
                return false;
            }
            // Requires at least two textures, three vectors and three floats, matching the highest
            // index each accessor reads, so a true result means none of them falls back to zero or
            // null.
            if (m_ImgRes.m_Textures.Length < 2)
            {
                return false;
            }
            if (m_ImgRes.m_VecValues.Length < 3)
            {
                return false;
            }
            if (m_ImgRes.m_FloatValues.Length < 3)
            {
                return false;
            }

            return true;
        }

        public bool IsOn
        {
            get
            {
                return m_bState;
            }
        }

        public void SetOff()
        {
            m_bState = false;
        }

        public void SetOn()
        {
            // Turning on a category that is already on does nothing, so the tree manager is
            // notified only on an off-to-on change.
            if (m_bState == true)
            {
                return;
            }
            m_bState = true;
            // Depends on PostInit having supplied the tree manager and index.
            m_TreeManager.SetCategoryFocus(m_Index);
        }

        public bool ValidateSetOff()
        {
            // Returns true only when the state is already off, so an on category fails this check;
            // SetOff is the path that actually clears the state.
            if (m_bState == false)
            {
                return true;
            }
            return false;
        }

        public bool HasUpdate
        {
            get
            {
                return m_bHasUpdate;
            }
            // Only code in the same assembly can raise or clear the flag.
            internal set
            {
                m_bHasUpdate = value;
            }
        }

     }

}
