/*
 * Renders contest photos off-screen when a create-photo signal arrives. CreatePhotoHandler works
 * out how many photos are needed and fills stageIDList with one stage per photo. It prepares a
 * role to pose, either a fresh temporary role or a copy of the player's current role. It then
 * starts the OnTakePhoto coroutine. That coroutine draws stages from the shared list, loads each
 * scene, poses the role, places CameraPhoto through SetCameraPos and takes a screenshot. It stores
 * the picture in contestData, reports progress after each one, then destroys the role and
 * deactivates the view. m_type, m_PoseName, m_CurRole and m_LastStageID carry state between the
 * handler, the coroutine and SetCameraPos.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZenmeNia;
using TabTale;
using UnityEngine;

namespace Game
{
    public class ContestPhotoFactoryView : TabTale.GameView
    {
        [SerializeField]
        private Transform RoleParent;
        [SerializeField]
        private Transform SceneParent;

        [SerializeField]
        private Camera CameraPhoto;

        [Inject]
        public ContestData contestData { get; set; }
        [Inject]
        public GameGlobalData gameGlobalData { get; set; }
        [Inject]
        public Game.GLD.GLDControl gldControll { get; set; }
        [Inject]
        public TallenorRoleControl roleControl { get; set; }

        private TallenorRoleEntity m_CurRole;

        /// <summary>
        /// Stages still to shoot in the current batch; may hold duplicates, one entry per photo.
        /// </summary>
        List<ContestStageID> stageIDList = new List<ContestStageID>();
        ContestStageID[] stageIDs;

        /// <summary>
        /// Overwritten with the batch size before each run and used as the progress denominator.
        /// </summary>
        private int MAX_PHOTO_COUNT = 10;

        /// <summary>
        /// Persists across batches, so a scene already loaded is reused when the next stage is the
        /// same.
        /// </summary>
        private ContestStageID m_LastStageID = ContestStageID.None;

        private ContestPhotoFactoryType m_type;
        string m_PoseName;

        protected override void Start()
        {
            base.Start();
            // Hidden until a photo request arrives; CreatePhotoHandler activates it and
            // OnTakePhoto hides it again.
            gameObject.SetActive(false);
        }

        protected override void AddListeners()
        {
            base.AddListeners();
            contestData.signalPhotoFactoryCreatePhoto.AddListener(CreatePhotoHandler);
        }

        protected override void RemoveListeners()
        {
            base.RemoveListeners();

            contestData.signalPhotoFactoryCreatePhoto.RemoveListener(CreatePhotoHandler);
        }

        /// <summary>
        /// count is the total wanted. For MainRole every photo is new. For other types only the
        /// shortfall against photos already in votePhotoTextureList is made. Example: count 5 with
        /// 2 stored photos gives diff 3 and stages DiyStudio, DiyStudio_2, DiyStudio_3. A diff of
        /// zero or less reports progress 1 at once and shoots nothing.
        /// </summary>
        private void CreatePhotoHandler(int count, ContestPhotoFactoryType type,string poseName)
        {
            Debug.LogError(">>>>>>> : " + type + " " + poseName);
            m_type = type;
            m_PoseName = poseName;
            gameObject.SetActive(true);

            if (stageIDs == null)
            {
                // == stageIDs 是除了主舞台外的舞台
                stageIDs = new ContestStageID[] { ContestStageID.DiyStudio, ContestStageID.DiyStudio_2, ContestStageID.DiyStudio_3, ContestStageID.DiyAddtionBg1, ContestStageID.DiyAddtionBg2, ContestStageID.DiyAddtionBg3, ContestStageID.DiyAddtionBg4, ContestStageID.DiyAddtionBg5 };
            }

            stageIDList.Clear();
			int diff = 0;
			if (type == ContestPhotoFactoryType.MainRole)
			{
				diff = count;
			}
			else
			{
				diff = count - contestData.votePhotoTextureList.Count;
			}
            if (diff > 0)
            {
                if (type == ContestPhotoFactoryType.MainRole)
                {
                    for (int i = 0; i < diff; i++)
                    {
                        stageIDList.Add(contestData.currentSelectStageInfo.stageID);
                    }
                }
                else
                {
                    for (int i = 0; i < diff; i++)
                    {
                        if (i < stageIDs.Length)
                        {
                            // 元素不够用就按照顺序
                            stageIDList.Add(stageIDs[i]);
                        }
                        else
                        {
                            // 元素不够用再随机
                            stageIDList.Add(stageIDs[UnityEngine.Random.Range(1, stageIDs.Length)]);
                        }
                    }
                }

                if (type == ContestPhotoFactoryType.Random)
                {
                    // A Random batch creates a new temporary role each time. A MainRole batch
                    // copies the player's role only when no role is held; OnTakePhoto destroys the
                    // role and nulls it at the end.
                    m_CurRole = roleControl.CreateTempRole(gameGlobalData.GetRoleConfigID(GameRoleID.Tallenor), "tallenor_temp", RoleParent);
                    m_CurRole.Animation.SetCrossEnable(false);
                    m_CurRole.Animation.SetAnimatorController("ContestAnimator");
                    m_CurRole.Animation.SetAnimationData(new ContestAnimationData(ContestAnimationData.AnimationType.NPC));
                }
                else if ((type == ContestPhotoFactoryType.MainRole) && m_CurRole == null)
                {
                    var role = GameObject.Instantiate(roleControl.CurRole.gameObject);
                    TallenorLoad.SetParent(role, RoleParent, TallenorLoad.TransStayOption.Non);
                    role.transform.name = "copy_role";
                    var entity = role.GetComponent<TallenorRoleEntity>();
                    entity.Animation.SetCrossEnable(false);
                    entity.Animation.SetAnimatorController("ContestAnimator");
                    entity.Animation.SetAnimationData(new ContestAnimationData(ContestAnimationData.AnimationType.NPC));
                    m_CurRole = entity;
                }

                // Puts the role on RoleParent's layer, the same treatment the scene gets under
                // SceneParent.
                m_CurRole.transform.SetSelfAndChildLayer(RoleParent.gameObject.layer);

                MAX_PHOTO_COUNT = stageIDList.Count;
                StartCoroutine(OnTakePhoto(type));
            }
            else
            {
                contestData.signalCreateFactoryPhotoProgress.Dispatch(1);
            }
        }

        /// <summary>
        /// Each pass picks a random remaining stage and removes one occurrence, so duplicate stages
        /// are each shot once. Random batches redress the role with a random suit and use a random
        /// NPC animation. MainRole batches use the pose named in the request. The scene is rebuilt
        /// only when the stage changes, and its light camera is switched off. Two frames are waited
        /// before the shot so pose and scene are applied.
        /// </summary>
        IEnumerator OnTakePhoto(ContestPhotoFactoryType type)
        {
            float time = Time.realtimeSinceStartup;

            yield return new WaitForEndOfFrame();
            int progress = 0;
            while (stageIDList.Count > 0)
            {
                ContestStageID id = stageIDList.GetRandomItem();
                stageIDList.Remove(id);

                var m_AnimationData = (ContestAnimationData)m_CurRole.Animation.SceneAnimData;
                var animationData = m_AnimationData.GetNPCRandomAnimData();

                // 先给角色随机换装
                if (type == ContestPhotoFactoryType.Random)
                {
                    var ids = m_CurRole.Dress.DressHolder.GetRandomSuitItemIds(false);
                    m_CurRole.Dress.AddDressItem(ids);
                }
                else if (type == ContestPhotoFactoryType.MainRole)
                {
                    animationData = m_AnimationData.GetNPCAnimDataByName(m_PoseName);
                }

                m_CurRole.Animation.Play(animationData);

                if (m_LastStageID != id)
                {
                    // 切换场景
                    var stageInfo = contestData.getStageInfoByID(id);
                    SceneParent.transform.RemoveAllChildren();
                    var obj = TallenorLoad.InstantiateOrCreate(stageInfo.sceneModelPath, SceneParent);

                    var lightCam = obj.transform.Find(contestData.SceneLightCameraName);
                    if (lightCam != null)
                    {
                        lightCam.gameObject.SetActive(false);
                    }

                    obj.transform.SetSelfAndChildLayer(SceneParent.gameObject.layer);
                }

                yield return TallenorWait.WaitForFrame(2);

				// 设置摄像头位置
                if (type == ContestPhotoFactoryType.MainRole)
                {
                    // With a single stored player photo the camera sits at 0.9 of the way from far
                    // to near. Otherwise a pose with a phone index uses the configured position
                    // and angles, and any other pose gets a random distance.
                    int playerCount = contestData.playerPhotoDict.Keys.Count;
                    // 设置摄像头角度
                    if (playerCount == 1)
                    {
                    	SetCameraPos(0.9f);
                    }
                    else if (m_AnimationData.GetPhoneIndex(animationData) != -1)
                    {
                        int index = m_AnimationData.GetPhoneIndex(animationData);
                        var vals = contestData.getCameraPosRotationByPhoneIndex(index);
                        CameraPhoto.transform.localPosition = vals[0];
                        CameraPhoto.transform.localEulerAngles = vals[1];
                    }
                    else
                    {
                    	SetCameraPos(-1);
                    }
                }
                else
                {
                    // 设置摄像头角度
                    SetCameraPos(-1);
                }

                m_LastStageID = id;

                m_CurRole.Animation.Stop();

                Texture2D texture = CCShot.GetScreenShotWithWidth(contestData.PHOTO_SHOOT_W, CameraPhoto, TextureFormat.RGB24);

                if (type == ContestPhotoFactoryType.Random)
                {
                    // Random-batch photos are halved with rounding up before storing. Example:
                    // 1081 px becomes 541 px.
                    int w = Mathf.CeilToInt(texture.width * 0.5f);
                    int h = Mathf.CeilToInt(texture.height * 0.5f);
                    Texture2D newTex = CCShot.ScaleTexture(texture, w, h);
                    contestData.votePhotoTextureList.Add(newTex);

                    // 销毁掉原始的图片
                    GameObject.Destroy(texture);
                }
                else
                {
                    // MainRole shots fill the first free key from 1 to 3. If all three keys are
                    // taken, the texture is not stored. Key 0, read by the preview and result
                    // views, is not written here.
                    for (int i = 1; i < 4; i++)
                    {
						if (contestData.playerPhotoDict.ContainsKey(i) == false)
						{
							contestData.playerPhotoDict.Add(i, texture);
                            break;
                        }
                    }
                    
                }

                yield return new WaitForEndOfFrame();

                progress++;
                // Example: a batch of 3 reports 0.333, 0.667 and 1.
                float val = (float)progress / (float)MAX_PHOTO_COUNT;
                contestData.signalCreateFactoryPhotoProgress.Dispatch(val);
            }

            Debug.LogError("cost : " + (Time.realtimeSinceStartup - time));
            m_CurRole.Animation.Stop();

            GameObject.Destroy(m_CurRole.gameObject);
            m_CurRole = null;

            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// A curVal of -1 means pick a random distance between 0.1 and 0.95. The camera first
        /// resets to fixed angles. It then turns 1% of the way toward a point 0.25 above the body
        /// or spine bone, because the Lerp keeps 99% of the base rotation. Finally it sits between
        /// CameraFarPos and CameraNearPos by curVal, where 0 is far and 1 is near.
        /// </summary>
        private void SetCameraPos(float curVal = -1)
        {
            if (curVal == -1)
            {
                curVal = UnityEngine.Random.Range(0.1f, 0.95f);
            }

            GameObject boneObj = null;
            if (m_type == ContestPhotoFactoryType.Random)
            {
                boneObj = m_CurRole.Body.GetBone(TallenorRoleBoneID.Body).gameObject;
            }
            else
            {
                boneObj = m_CurRole.Animation.animator.gameObject.transform.Find("Bip001/Bip001 Pelvis/Bip001 Spine").gameObject;
            }

            CameraPhoto.transform.localEulerAngles = new Vector3(11.56f, 180f, 0);
            Vector3 heightMidPoint = CameraPhoto.transform.position;

            var dir = boneObj.transform.position - heightMidPoint;
            dir.y += 0.25f;

            var targetDir = Quaternion.LookRotation(dir);
            var maxDir = Quaternion.Lerp(targetDir, CameraPhoto.transform.rotation, 0.99f);
            CameraPhoto.transform.rotation = maxDir;

            var pos = Vector3.Lerp(contestData.CameraFarPos, contestData.CameraNearPos, curVal);
            CameraPhoto.transform.localPosition = pos;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_CurRole = null;

        }
    }
}
