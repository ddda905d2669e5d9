namespace StartScene.SignUp
{
    // SignupPageIntent.m_PopReturnValue; 0 means none, so no member is 0
    public enum ReturnValue
    {
        SIGNUP_TO_GET = 1,
        SIGNUP_SUCCESS_TO_SIGNIN = 2,
    }
}
