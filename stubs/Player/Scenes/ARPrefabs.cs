// Prefabs of the AR scene that bundles and the scene name: the target prefabs (one card each) and the model prefabs
// of the products' cards, and the intro particle. Art is blank; parts have plain box bounds for taps.
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
    public static class ARPrefabs
    {
        public static GameObject IntroParticle;

        [PrefabPart]
        static void Register()
        {
            // card -> target prefab -> model prefab, and the object id the descriptions and phases key on
            Target("tar_demo1", "card_demo1", "mdl_demo1", 1);
            Target("tar_demo2", "card_demo2", "mdl_demo2", 2);
            Target("tar_dino1", "card_dino1", "mdl_dino1", 3);
            Target("tar_animal1", "card_animal1", "mdl_animal1", 4);
            // the demo product's cards of the other kinds: a special card (id 7) that shows no object and glows while it
            // completes mdl_demo1's set, an exclusive card, and one object over two cards
            ARObjDummy special = Target("tar_special", "card_special", "", 0).GetComponent<ARObjDummy>();
            special.m_TrackableType = 1;
            special.m_SpecialID = 7;
            special.m_LoadRes = false;
            Target("tar_exclusive", "card_exclusive", "mdl_demo2", 5).GetComponent<ARObjDummy>().m_Exclude = true;
            ARObjDummy pair = Target("tar_pair", "card_pair", "mdl_demo2", 6).GetComponent<ARObjDummy>();
            pair.m_TrackableType = ARObjDummy.TrackableType.Plane;
            pair.m_MutexGroup.m_TrackableNames = new[] { "card_pair1", "card_pair2" };
            Model("mdl_demo1", new[] { "Head", "Body" }, new[] { "wave", "jump" }, 6f, 2);
            Model("mdl_demo2", new[] { "Body" }, new[] { "spin" }, 5f, 1, 2);
            Model("mdl_dino1", new[] { "Head", "Tail" }, new[] { "roar", "stomp" }, 8f, 3);
            Model("mdl_animal1", new[] { "Body" }, new[] { "walk" }, 4f, 1);

            // the effect when a card is first seen: a burst with a sound, gone after 1.3 s
            IntroParticle = Asset("IntroParticle");
            IntroParticle.AddComponent<ParticleSystem>();
            IntroParticle.AddComponent<AudioSource>().clip = AudioClip.Create("intro", 22050, 1, 44100, false);
            IntroParticle.AddComponent<ARIntroParticleScript>();
        }

        // A target prefab: its ARObjDummy names the card it sits on and the model the pool loads (from the model bundle).
        public static GameObject Target(string name, string card, string model, int id)
        {
            GameObject go = Asset(name);
            ARObjDummy dummy = go.AddComponent<ARObjDummy>();
            dummy.m_TrackableName = card;
            dummy.m_MutexGroup = new MutexARObjGroup { m_TrackableNames = new string[0] };
            dummy.m_ResPath = model;
            dummy.m_LoadRes = true;
            dummy.m_PrefabIndex = -1;
            dummy.m_OpeningParticleIndex = 0;
            dummy.m_ID = id;
            return go;
        }

        // A model prefab: a looping "idle" and one trigger clip per tap part (part i plays clip i, then idle), narration
        // of the given length and info pages in each locale below locales (from locale 1 on, named with their locale).
        static void Model(string name, string[] parts, string[] triggers, float narration, int pages, int locales = 1)
        {
            GameObject go = Asset(name);
            GameObject visible = Child("Visible", go);
            Animation anim = visible.AddComponent<Animation>();
            anim.AddClip(new AnimationClip { name = "idle", length = 2f, wrapMode = WrapMode.Loop }, "idle");
            List<GameObject> colliders = new List<GameObject>();
            for (int i = 0; i < parts.Length; i++)
            {
                anim.AddClip(new AnimationClip { name = triggers[i], length = 1.5f, wrapMode = WrapMode.Once }, triggers[i]);
                GameObject part = Child(parts[i], visible);
                part.transform.localPosition = new Vector3(0, 2 + 4 * i, 0);
                part.AddComponent<MeshRenderer>();
                part.AddComponent<BoxCollider>().size = new Vector3(6, 4, 6);
                colliders.Add(part);
            }

            ARObjScript obj = go.AddComponent<ARObjScript>();
            obj.m_VisbleGameObj = visible;
            obj.m_ColliderObjs = colliders.ToArray();
            ARObjAnimClass animClass = go.AddComponent<ARObjAnimClass>();
            animClass.m_AnimObj = visible;
            animClass.m_TriggerAnimNames = triggers;
            animClass.m_TriggerAnimTimeOverride = new float[0];

            // click id i (the part) -> play trigger i, in phase 0, with no conditions
            ARObjLogicClass logic = go.AddComponent<ARObjLogicClass>();
            int n = parts.Length;
            logic.m_Phase = new int[n];
            logic.m_ClickID = new int[n];
            logic.m_CurrentAniStateID = new int[0];
            logic.m_CurrentStates = new ARObjLogicClass.StateBlock[n];
            logic.m_ClickAction = new ARObjLogicClass.ClickAction[n];
            logic.m_DestIndex = new int[n];
            logic.m_PostAnimIndex = new int[n];
            for (int i = 0; i < n; i++)
            {
                logic.m_ClickID[i] = logic.m_DestIndex[i] = i;
                logic.m_PostAnimIndex[i] = -1;
                logic.m_CurrentStates[i] = new ARObjLogicClass.StateBlock { m_States = new List<ARObjLogicClass.StateExpression>() };
            }

            ARObjInfoPanel info = go.AddComponent<ARObjInfoPanel>();
            info.m_Pages = new Texture2D[pages * locales];
            info.m_PageIndex = new int[pages * locales];
            info.m_LocaleIndex = new int[pages * locales];
            info.m_Titles = new Texture2D[locales];
            GameObject narrationObj = Child("Narration", go);
            ARObjCommentaryClass comm = go.AddComponent<ARObjCommentaryClass>();
            comm.m_CommAudios = new AudioSource[locales];
            comm.m_AudioLocale = new int[locales];
            for (int l = 0; l < locales; l++)
            {
                string locale = l > 0 ? " (locale " + l + ")" : "";
                for (int i = 0; i < pages; i++)
                {
                    int k = l * pages + i;
                    info.m_Pages[k] = UiKit.Texture(480, 560);
                    info.m_Pages[k].name = name + " page " + (i + 1) + locale;
                    info.m_PageIndex[k] = i;
                    info.m_LocaleIndex[k] = l;
                }
                info.m_Titles[l] = UiKit.Texture(256, 64);
                comm.m_CommAudios[l] = narrationObj.AddComponent<AudioSource>();
                comm.m_CommAudios[l].clip = AudioClip.Create(name + " narration" + locale, (int)(narration * 44100), 1, 44100, false);
                comm.m_AudioLocale[l] = l;
            }
        }

        // A prefab outside every scene, found by Resources.Load and bundles under its name.
        static GameObject Asset(string name)
        {
            GameObject go = EngineHost.CreatePrefab(name);
            EngineHost.RegisterPrefab(name, go);
            return go;
        }

        static GameObject Child(string name, GameObject parent)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }
    }
}
