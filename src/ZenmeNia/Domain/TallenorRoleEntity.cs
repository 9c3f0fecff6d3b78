/*
 * Creates roles and wires up their parts. TallenorRoleControl resolves a role config, instantiates
 * the role prefab, calls TallenorRoleEntity.Init and optionally dresses the default items. Main
 * roles are cached by name under a root that survives scene loads. Entity Init builds the model
 * and shadow transforms from config paths and attaches the body, shadow, animation and dress
 * components in an order where each later part can use an earlier one. The body maps config names
 * to renderer and bone ids; the shadow tracks a target on X and Z at a fixed height.
 */
using System.Collections.Generic;
using Game;
using UnityEngine;

namespace ZenmeNia
{
    public class TallenorRoleControl
    {
        private const string MainRolesRootName = "TallenorMainRoles";

        [Inject]
        public TallenorAssetControl assetControl { get; set; }

        /// <summary>
        /// Keyed by role name, not config id: a second request with the same name but another
        /// config returns the first role.
        /// </summary>
        private readonly Dictionary<string, TallenorRoleEntity> m_MainRoles = new Dictionary<string, TallenorRoleEntity>();
        private Transform m_MainRolesRoot;

        public TallenorRoleEntity CurRole { get; set; }

        public TallenorRoleEntity GetOrCreateMainRole(string roleConfigId, string roleName, bool dressDefault)
        {
            TallenorRoleEntity role;
            // Unity's overloaded null check treats a destroyed role as null, so it is created
            // again.
            if (m_MainRoles.TryGetValue(roleName, out role) && role != null)
            {
                return role;
            }
            if (m_MainRolesRoot == null)
            {
                m_MainRolesRoot = new GameObject(MainRolesRootName).transform;
                // Keeps the root and every main role under it alive across scene loads.
                Object.DontDestroyOnLoad(m_MainRolesRoot.gameObject);
            }
            role = CreateRole(roleConfigId, roleName, m_MainRolesRoot, dressDefault);
            m_MainRoles[roleName] = role;
            return role;
        }

        public TallenorRoleEntity CreateTempRole(string roleConfigId, string roleName, Transform parent, bool dressDefault = true)
        {
            // Temporary roles are not cached; the caller owns their lifetime.
            return CreateRole(roleConfigId, roleName, parent, dressDefault);
        }

        private TallenorRoleEntity CreateRole(string roleConfigId, string roleName, Transform parent, bool dressDefault)
        {
            TallenorAssetConfigHolder assetConfig = assetControl.ConfigHolder;
            TallenorRoleConfig config = assetConfig.GetRoleConfig(roleConfigId);
            if (config == null)
            {
                Debug.LogError("TallenorRoleControl: no role config " + roleConfigId);
                config = new TallenorRoleConfig { id = roleConfigId };
            }
            TallenorRoleEntity role = TallenorLoad.Instantiate<TallenorRoleEntity>(config.prefab ?? string.Empty, parent);
            role.name = roleName;
            role.Init(config, assetConfig);
            if (dressDefault)
            {
                // The whole default dress list goes through the list overload, which ignores a
                // null list.
                role.Dress.AddDressItem(config.defaultDress);
            }
            return role;
        }
    }

    public class TallenorRoleEntity : MonoBehaviour
    {
        private TallenorRoleAnimation m_Animation;
        private TallenorRoleDress m_Dress;
        private TallenorRoleBody m_Body;
        private TallenorRoleShadow m_Shadow;

        public TallenorRoleAnimation Animation
        {
            get { return m_Animation; }
        }

        public TallenorRoleDress Dress
        {
            get { return m_Dress; }
        }

        public TallenorRoleBody Body
        {
            get { return m_Body; }
        }

        public TallenorRoleShadow Shadow
        {
            get { return m_Shadow; }
        }

        public TallenorRoleConfig Config { get; private set; }

        public void Init(TallenorRoleConfig config, TallenorAssetConfigHolder assetConfig)
        {
            Config = config;
            // Config paths are created when missing, so the model transform always exists.
            Transform model = FindOrCreate(transform, config.model);
            Animator animator = model.gameObject.GetOrAddComponent<Animator>();

            m_Body = gameObject.GetOrAddComponent<TallenorRoleBody>();
            // The body comes first because the shadow's target is a body bone.
            m_Body.Init(model, config);

            Transform shadow = FindOrCreate(transform, config.shadow);
            shadow.gameObject.GetOrAddComponent<MeshRenderer>();
            m_Shadow = shadow.gameObject.GetOrAddComponent<TallenorRoleShadow>();
            // When the config maps no Body bone this passes null, and the shadow then follows its
            // parent.
            m_Shadow.Init(m_Body.GetBone(TallenorRoleBoneID.Body));

            m_Animation = gameObject.GetOrAddComponent<TallenorRoleAnimation>();
            m_Animation.Init(animator);

            m_Dress = gameObject.GetOrAddComponent<TallenorRoleDress>();
            // The dress gets the model transform, so dress models load under it and GetBone sees
            // them.
            m_Dress.Init(this, model, assetConfig);
        }

        /// <summary>
        /// Resolves a '/'-separated path one direct child at a time with Transform.Find, creating
        /// each missing segment. For "Model/Mesh" under an empty root, both "Model" and "Mesh" are
        /// created and "Mesh" is returned.
        /// </summary>
        public static Transform FindOrCreate(Transform root, string path)
        {
            Transform current = root;
            foreach (string part in path.Split('/'))
            {
                Transform child = current.Find(part);
                if (child == null)
                {
                    child = new GameObject(part).transform;
                    child.SetParent(current, false);
                }
                current = child;
            }
            return current;
        }

        /// <summary>
        /// Depth-first pre-order search: the root is checked first, the first match wins, and null
        /// means no match.
        /// </summary>
        public static Transform FindDeep(Transform root, string name)
        {
            if (root.name == name)
            {
                return root;
            }
            for (int i = 0; i < root.childCount; i++)
            {
                Transform found = FindDeep(root.GetChild(i), name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }

    public class TallenorRoleBody : MonoBehaviour
    {
        private readonly Dictionary<TallenorRoleRendererID, SkinnedMeshRenderer> m_Renderers = new Dictionary<TallenorRoleRendererID, SkinnedMeshRenderer>();
        private readonly Dictionary<TallenorRoleBoneID, Transform> m_Bones = new Dictionary<TallenorRoleBoneID, Transform>();

        public void Init(Transform model, TallenorRoleConfig config)
        {
            // Cleared first, so calling Init again rebuilds the maps instead of merging them.
            m_Renderers.Clear();
            m_Bones.Clear();
            foreach (KeyValuePair<string, string> pair in config.renderers)
            {
                TallenorRoleRendererID id;
                // Config keys that do not parse as an id are skipped silently.
                if (System.Enum.TryParse(pair.Key, out id))
                {
                    // Missing transforms are created, so every parsed id resolves to a renderer.
                    m_Renderers[id] = TallenorRoleEntity.FindOrCreate(model, pair.Value).gameObject.GetOrAddComponent<SkinnedMeshRenderer>();
                }
            }
            foreach (KeyValuePair<string, string> pair in config.bones)
            {
                TallenorRoleBoneID id;
                if (System.Enum.TryParse(pair.Key, out id))
                {
                    m_Bones[id] = TallenorRoleEntity.FindOrCreate(model, pair.Value);
                }
            }
        }

        public SkinnedMeshRenderer GetRenderer(TallenorRoleRendererID id)
        {
            SkinnedMeshRenderer renderer;
            // Null for ids the config did not map.
            return m_Renderers.TryGetValue(id, out renderer) ? renderer : null;
        }

        public Transform GetBone(TallenorRoleBoneID id)
        {
            Transform bone;
            return m_Bones.TryGetValue(id, out bone) ? bone : null;
        }
    }

    public class TallenorRoleShadow : MonoBehaviour
    {
        private Transform m_Target;
        private bool m_Follow;
        /// <summary>
        /// World-space height the shadow is pinned to while following.
        /// </summary>
        private float m_FreezeY;

        public Vector3 ShadowSize
        {
            get { return transform.localScale; }
            set { transform.localScale = value; }
        }

        public void Init(Transform target)
        {
            m_Target = target;
        }

        public void EnableFollowFreezeY(float y)
        {
            m_Follow = true;
            m_FreezeY = y;
            // Applied at once, so the shadow is placed before the next frame.
            Follow();
        }

        /// <summary>
        /// LateUpdate runs after animation, so the target's position for this frame is current.
        /// </summary>
        private void LateUpdate()
        {
            if (m_Follow)
            {
                Follow();
            }
        }

        private void Follow()
        {
            // Falls back to the parent transform when no target bone was given.
            Transform target = m_Target != null ? m_Target : transform.parent;
            if (target == null)
            {
                return;
            }
            Vector3 position = target.position;
            transform.position = new Vector3(position.x, m_FreezeY, position.z);
        }
    }
}
