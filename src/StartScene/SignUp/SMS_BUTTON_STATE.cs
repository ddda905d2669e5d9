namespace StartScene.SignUp
{
    // indexes of the send-code button's labels in m_SMSBtnMsgID
    public enum SMS_BUTTON_STATE
    {
        BEFORE_SEND = 0,
        BEFORE_SEND_WITH_COUNTDOWN = 1,
    }
}
