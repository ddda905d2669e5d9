using System.Collections;
using UnityEngine;

namespace StartScene.Production
{
    /// <summary>
    /// What a product node asks of the page that manages the products.
    /// </summary>
    public interface IProductManagerInterf
    {
        void AddDownloadProduct(ProductNodeLogicClass node);
        void CancelDownloadProduct(ProductNodeLogicClass node);
        IEnumerator ActivateProduct(ProductNodeLogicClass node);
        IEnumerator DeleteProductContent(ProductNodeLogicClass node);
        MonoBehaviour GetParent();
    }
}
