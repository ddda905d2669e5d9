using UnityEngine;

namespace StartScene.Production {
	/// <summary>
	/// Message passed between pages; m_ActionID selects what the receiving page does and
	/// m_ProductID names the product.
	/// </summary>
	public class ProductPageIntent {
		public int m_ActionID;

        public int m_ProductID;
	}
}
