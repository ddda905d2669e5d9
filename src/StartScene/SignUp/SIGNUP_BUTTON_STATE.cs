namespace StartScene.SignUp
{
    // what the info page's Next button does
    public enum SIGNUP_BUTTON_STATE
    {
        NONE_INIT = 0,
        LOGIN_AFTER_SIGNUP = 1,
        BACK_AFTER_SIGNUP = 2,
    }
}
