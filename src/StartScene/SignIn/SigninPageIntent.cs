/*
 * Plain data carrier passed between sign-in pages through SetIntent and the page stacks. Its
 * constructor sets every string to empty, so the pages copy empty text rather than null into their
 * input fields, and sets m_SelfCloseTime to 1.
 */
using UnityEngine;

namespace StartScene.SignIn
{
    public class SigninPageIntent
    {
        public string m_PhoneNumber;
        public string m_SMSCode;
        public string m_Password;
        public int m_State;
        public float m_SelfCloseTime;
        public int m_Result;
        public string m_ResultStr;
        public int m_PopReturnValue;

        public SigninPageIntent()
        {
            m_PhoneNumber = string.Empty;
            m_SMSCode = string.Empty;
            m_Password = string.Empty;
            m_Result = 0;
            m_State = 0;
            m_SelfCloseTime = 1.0f;
            m_ResultStr = string.Empty;
            m_PopReturnValue = 0;
        }
    }
}
