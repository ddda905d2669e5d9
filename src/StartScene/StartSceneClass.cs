// 当前场景 脚本

using System;
using System.Security.Cryptography;

using UnityEngine;
using UnityEngine.SceneManagement;
using StartScene;


//扫描完毕提示

//截取屏幕存储成功，开始调用提示函数提示已存储

namespace StartScene
{
	/// <summary>
	/// Runs the start scene: Awake caches the PageStackManager, and Start copies the touch flag
	/// into the shared Toolbox, clears the stack, pushes the base page, then pushes one more page
	/// chosen from the intro-movie state, user-info check and user level. Saved screenshots raise a
	/// notification through the notify manager, and Escape quits.
	/// </summary>
	public class StartSceneClass : MonoBehaviour
	{
		/// <summary>
		/// Must be assigned in the Inspector, since ImageSaved and SetNotifyMsg dereference it.
		/// </summary>
		public NotifyMsgManager m_NotifyManager; //需要实例化

		//Touch输入开关
		public Boolean m_UseTouch = false;

		private PageStackManager m_MainPageStack;

		void Awake()
		{
			// Cached in Awake, which Unity runs before Start, so the stack is ready when Start
			// uses it.
			m_MainPageStack = GetComponent<PageStackManager>();
		}

		// Use this for initialization
		void Start () {

			Singleton<Toolbox>.Instance.m_bUseTouch = m_UseTouch;
			// 初始化 主页面堆栈

			m_MainPageStack.ClearAllPage();
			m_MainPageStack.PushPage(PAGE_INDEX.MAIN_START_SCENE_BG, 1);
			if(Singleton<Toolbox>.Instance.m_PlayIntroMovieState>0)
			{
				// Reset before pushing, so a later Start skips the movie and takes the user-info
				// branch.
				Singleton<Toolbox>.Instance.m_PlayIntroMovieState=0;
				IntroMoviePageIntent aIntroMovieIntent = new IntroMoviePageIntent();
				aIntroMovieIntent.m_PlayMovie = 1;
				m_MainPageStack.PushPage(7, 1, aIntroMovieIntent);
			}
			else if (Singleton<Toolbox>.Instance.m_UserInfo.CheckUserInfoValid()<1)
			{

				MainPageButtonIntent aButtonIntent = new MainPageButtonIntent();

				// A level above zero gives start target 101 and second argument 2; zero or below
				// gives 100 and 0.
				if (Singleton<Toolbox>.Instance.m_UserLevel > 0)
				{
					aButtonIntent.m_StartButtonPageID = 101; //主界面开始按钮功能
					m_MainPageStack.PushPage((int)SCENE_STATUS.STATUS_WELCOME_PAGE, 2, aButtonIntent);
				}
				else
				{
					aButtonIntent.m_StartButtonPageID = 100; //主界面开始按钮功能
					m_MainPageStack.PushPage((int)SCENE_STATUS.STATUS_WELCOME_PAGE, 0, aButtonIntent);
				}
			}
			else
			{
				m_MainPageStack.PushPage(PAGE_INDEX.MAIN_START_SCENE_BUTTON, 0);
			}



			// Paired with the unsubscribe in OnDestroy so a destroyed instance is not called back.
			ScreenshotManager.OnImageSaved += ImageSaved; //订阅ScreenshotManager.cs中的OnImageSaved事件，订阅即绑定
		}

		// Callback for when the image has finished saving (OnImageSaved event is triggered)
		private void ImageSaved(string path)
		{
			Debug.Log("\nImage finished saving to " + path);
			m_NotifyManager.PutString("扫描卡片存储完毕！");
		}

		void OnDestroy()
		{
			ScreenshotManager.OnImageSaved -= ImageSaved; // 执行退订，避免重复订阅
		}

		// Update is called once per frame
		void Update () {

			if (Input.GetKeyDown(KeyCode.Escape))
			{ // 用户按返回键，退出程序
				Application.Quit();
			}

		}




		public void SetNotifyMsg(string Str)
		{
			m_NotifyManager.PutString(Str);
		}
	}
}
