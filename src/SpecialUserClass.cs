/*
 * Decides product activation for the current user: if m_AllActivate is set or the user's phone
 * number is listed, every product from the product manager counts as permanently enabled;
 * otherwise the query goes to the activation info manager, keyed by the device UUID.
 */
using UnityEngine;
using System.Collections.Generic;
using ActivateInfo;

public class SpecialUserClass : MonoBehaviour {

	// 特殊人群中哪些用户所有产品永久激活的电话号码列表
	public string[] m_PhoneNums;
	// 是否对于所有号码所有产品永久激活
	public bool m_AllActivate;

	/// <summary>
	/// Lookup set built from m_PhoneNums in Awake; duplicate numbers in the array collapse to one
	/// entry.
	/// </summary>
	private HashSet<string> m_PhonePool = new HashSet<string>();

	// Use this for initialization
	void Awake () {

		m_PhonePool.Clear();

		for(int i = 0; i < m_PhoneNums.Length; i++)
		{
			m_PhonePool.Add(m_PhoneNums[i]);
		}
	}

	void Start()
	{
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public int GetProductActivationStats(Dictionary<int, ActivateInfo.ActivateStat> actdict)
	{

		if(m_AllActivate || m_PhonePool.Contains(Singleton<Toolbox>.Instance.m_UserInfo.PhoneNumber) == true)
		{
			List<int> productids = new List<int>();
			Singleton<Toolbox>.Instance.m_ProductInfoManager.GetAllProduct(ref productids);
			foreach(int pid in productids)
			{
				// Dictionary.Add throws on an id already present, so the caller's dictionary must
				// not hold these products yet.
				actdict.Add(pid, ActivateInfo.ActivateStat.EActivateStat_ENABLE_FOREVER);
			}
			// 1 marks the override path; 0 means the activation manager filled the dictionary.
			return 1;
		}
		else
		{
			Singleton<Toolbox>.Instance.m_ActivateInfo.GetProductActivationStats(ActivateInfo.ActivateInfoManager.GetDeviceUUID(), actdict);
		}
		return 0;
	}

	public ActivateInfo.ActivateStat GetProductActivationStat(int productid)
	{
		if(m_AllActivate || m_PhonePool.Contains(Singleton<Toolbox>.Instance.m_UserInfo.PhoneNumber) == true)
		{
			return ActivateInfo.ActivateStat.EActivateStat_ENABLE_FOREVER;
		}
		else
		{
			return Singleton<Toolbox>.Instance.m_ActivateInfo.GetProductActivationStat(ActivateInfo.ActivateInfoManager.GetDeviceUUID(), productid);
		}
	}
}
