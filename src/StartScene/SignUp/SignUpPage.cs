namespace StartScene.SignUp
{
    // page ids of the sign-up root's sub-page stack
    public enum SignUpPage
    {
        GET_SMS_VALUE = 0,
        FILL_INFO_VALUE = 1,
        AGREEMENT_VALUE = 2,
    }
}
