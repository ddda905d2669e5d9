/*
 * Carries the data handed to the sign-up page and its sub-pages: phone number, SMS code, state,
 * result and a return value. The constructor fills in empty strings, zeros, a hidden back button
 * and a self-close time of 1.
 */
using UnityEngine;

namespace StartScene.SignUp
{
	public class SignupPageIntent
	{
		public string m_PhoneNumber;
		public string m_SMSCode;
		public bool   m_bShowBackButton;

		public int    m_State;
		public float  m_SelfCloseTime;
		public int    m_Result;
		public string m_ResultStr;
		
		public int    m_PopReturnValue;
		
		public SignupPageIntent(){
			m_bShowBackButton = false;
			m_PhoneNumber     = string.Empty;
			m_SMSCode         = string.Empty;
			m_Result          = 0;
			m_State           = 0;
			m_SelfCloseTime   = 1.0f;
			m_ResultStr       = string.Empty;
			m_PopReturnValue = 0;
		}

	}
}
