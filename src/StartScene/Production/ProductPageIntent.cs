/*
 * Intent passed between product pages, carrying an action code and a product ID.
 */
using UnityEngine;

namespace StartScene.Production {
	public class ProductPageIntent {
		public const int PRDTAC_ACTIVATE_SUCCESS = 2;
		public const int PRDTAC_NONE = 3;
		public const int PRDTAC_ACTIVATE = 8;

		public int m_ActionID;

        public int m_ProductID;
	}
}
