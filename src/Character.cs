/*
 * Loads a character model from an inspector prefab or a downloaded asset bundle, keeps one shared
 * instance per ConfigPrefix, and maps texture names to the model's renderers so parts can be
 * swapped. Texture names split into a part (a renderer name) and a part type (the text before the
 * first '-'). Showing a part hides every renderer of its type, sets the texture and records one
 * ConfigEntry per type. Hide groups keyed by part name then hide or show other types. The recorded
 * state and the skin option indices go to and come back from PlayerPrefs. Start runs
 * TryLoadCharacter, and LoadCharacter must finish before any show or hide call, because those
 * calls read the dictionaries it builds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

public class Character : MonoBehaviour
{
    /// <summary>
    /// Created on first use and shared by every instance, because getItemDenomination is static.
    /// </summary>
    private static Regex _texturaRegex;

    /// <summary>
    /// When true, TryLoadCharacter restores the saved PlayerPrefs state. When false, it shows a
    /// random configuration and then puts DefaultTexture on every renderer.
    /// </summary>
    public bool DoLoadConfig = true;
    /// <summary>
    /// One-shot flag polled in Update. It is cleared after Optimize runs, so setting it again runs
    /// Optimize once more.
    /// </summary>
    public bool DoOptimize = false;

    // Character prefab
    public GameObject CharacterPrefab;

    /// <summary>
    ///  indicates a string to use as prefix when saving
    ///  the character on the device
    /// </summary>
    public string ConfigPrefix;
    /// <summary>
    /// Played looped by IdleAnimation, and again after each accent clip ends.
    /// </summary>
    public string IdleAnimationName = "home";
    /// <summary>
    /// Read with .Length in IdleAnimation, so it must not be null. When it is empty, the idle clip
    /// plays once and the coroutine ends.
    /// </summary>
    public string[] IdleAnimationAccents;
    public Material DefaultShader;
    public Material BlitShader;
    /// <summary>
    /// Used only for the renderer named "pelo-2". Only the shader is taken from it, not its other
    /// material settings.
    /// </summary>
    public Material TransparentShader;
    /// <summary>
    /// Put on every fresh renderer, on released remote parts, and on all renderers by
    /// SetOverrideMaterial.
    /// </summary>
    public Texture2D DefaultTexture;

    private GameObject _character;
    private Animation _characterAnimation;

    private MaterialEntryList _materialEntries;
    /// <summary>
    /// Keyed by texture name and filled in BuildCharacterDatabase. GetMaterialTexture can only load
    /// names found here.
    /// </summary>
    private Dictionary<string, MaterialEntryList.MaterialEntry> _materialEntryCache;

    /// <summary>
    /// Set only when the bundle download succeeds. GetFromCache then takes the prefab from the
    /// bundle.
    /// </summary>
    private bool _usedAssetBundles = false;
    private bool _characterReady;
    /// <summary>
    /// Set by SetAssetBundle on success and on failure, which ends the wait loop in
    /// TryLoadCharacter.
    /// </summary>
    private bool _assetBundleLoaded;
    private AssetBundle _assetBundle;
    public bool ClearCache = true;
    /// <summary>
    /// Number of ImageManager requests not yet answered. While it is above zero the character is
    /// not ready and ShowFromEquipo refuses to start.
    /// </summary>
    private int _pendingRemoteTextures;
    /// <summary>
    /// Shared by all Character components and keyed by ConfigPrefix. Its instances are marked
    /// DontDestroyOnLoad, so they outlive scene loads and the component that made them.
    /// </summary>
    private static Dictionary<string, GameObject> _characterCache = null;
    /// <summary>
    /// True when GetFromCache reused an instance. BuildCharacterDatabase then keeps that instance's
    /// existing materials.
    /// </summary>
    private bool _characterCached;

    //
    //  CHARACTER - PART MANAGEMENT
    //
    public HideGroup[] HideGroups;
    /// <summary>
    /// Indexed by the head option in SetSkinOptions. Each entry holds its own hair and skin
    /// choices.
    /// </summary>
    public Cabeza[] Cabezas;
    /// <summary>
    /// Built in Start from HideGroups by Name. A duplicate name makes Start throw.
    /// </summary>
    private Dictionary<string, HideGroup> _hideGroupDict;

    public string BundleName = string.Empty;
    /// <summary>
    /// Renderer names that receive the skin texture. Names with no matching renderer are skipped.
    /// </summary>
    public string[] SkinParts = new string[] { "manos-1", "brazosenteros-1", "mangas-1", "muslos-1" };
    /// <summary>
    /// Indexed by the skin option. SetSkinType clamps the index into range.
    /// </summary>
    public Texture2D[] SkinTextures;

    /// <summary>
    /// These six indices are written only by SetSkinOptions (the skin also by SetSkinType) and are
    /// read by SaveConfig.
    /// </summary>
    private int _selectedSkin;
    private int _selectedHead;
    private int _selectedHair;
    private int _selectedBeard;
    private int _selectedHairColor;
    private int _selectedBeardColor;
    private string _characterName = string.Empty;

    /// <summary>
    /// Exclusive upper bounds for the random options in ShowRandomWithSkin. SetSkinOptions checks
    /// the head, hair, hair colour and skin indices against its arrays, but only stores the beard
    /// values.
    /// </summary>
    public int NumHeads = 4;
    public int NumHairs = 3;
    public int NumColorHairs = 3;
    public int NumBeards = 4;
    public int NumColorBeards = 3;

    //
    // part name in the model (look at the model tree)
    private Dictionary<string, Renderer> _characterParts;
    //
    // part database
    private Dictionary<string, CharacterPartType> _partDatabase;

    /// <summary>
    /// Maps each part type to the texture last shown for it and is written only by DoShowPart.
    /// HidePartType does not remove entries, so a hidden type still appears in the saved string and
    /// in the hide group pass.
    /// </summary>
    private Dictionary<string, ConfigEntry> _characterConfig;

    /// <summary>
    /// For example, "texturahd-x-2_a_b" loses its prefix and becomes "x-2_a_b", giving part "x-2",
    /// material "a", addendum "b" and part_type "x". Segments after the third are dropped, an empty
    /// name gives an empty part, and null makes Regex.Replace throw.
    /// </summary>
    public static ItemDenomination getItemDenomination(string material_name)
    {
        if (_texturaRegex == null)
        {
            // Anchored, so only a leading prefix followed by '-' is removed. A name without the
            // prefix passes through unchanged.
            _texturaRegex = new Regex("^(texturahd|textura)-");
        }

        material_name = _texturaRegex.Replace(material_name, string.Empty);

        var item_parts = material_name.Split('_');

        var result = new ItemDenomination
        {
            part = item_parts.Length > 0 ? item_parts[0] : string.Empty,
            material = item_parts.Length > 1 ? item_parts[1] : string.Empty,
            addendum = item_parts.Length > 2 ? item_parts[2] : string.Empty
        };

        // A part with no '-' is its own part type.
        result.part_type = result.part.Split('-')[0];

        return result;
    }

    public class ItemDenomination
    {
        public string part;
        public string material;
        public string addendum;
        public string part_type;
    }

    /// <summary>
    /// Callback for FTB.AssetBundleManager. It always sets the loaded flag and keeps the bundle
    /// only when the status is DONE.
    /// </summary>
    void SetAssetBundle(FTB.AssetBundleManager.RequestStatus status, AssetBundle bundle)
    {
        _assetBundleLoaded = true;
        if (status == FTB.AssetBundleManager.RequestStatus.DONE)
        {
            _assetBundle = bundle;
            _usedAssetBundles = true;
        }
        else
        {
            Debug.LogWarning("Error downloading Asset Bundle ! " + status);
        }
    }

    /// <summary>
    /// False while TryLoadCharacter runs and while any remote texture request is outstanding.
    /// </summary>
    public bool IsCharacterReady
    {
        get
        {
            return this._characterReady;
        }
    }

    public GameObject MyCharacter
    {
        get
        {
            return this._character;
        }
    }

    public string characterMaterialsPath
    {
        get
        {
            // Depends on _characterName, which LoadCharacter sets from the prefab. Before that the
            // name segment is empty.
            return "characters/" + this._characterName + "/Materials";
        }
    }

    public string characterTexturesPath
    {
        get
        {
            // Used by GetMaterialTexture only when no asset bundle is loaded, as a Resources path.
            return "characters/" + this._characterName + "/textures";
        }
    }

    /// <summary>
    /// Logs every part type and, under it, each texture name with its renderer's object name.
    /// </summary>
    private void DebugDatabase()
    {
        foreach (var part in _partDatabase)
        {
            Debug.Log("Part: " + part.Key);
            foreach (var mat in part.Value.partList)
            {
                Debug.Log(string.Format("\t material: {0} part_name:{1}", mat.Key, mat.Value.name));
            }
        }
    }


    public void SetSkinType(int type)
    {
        // Clamps into the array. With 3 textures, 5 becomes min(5,2)=2 and -1 becomes 0. With no
        // textures, Min gives -1, Max raises it to 0, and the guard below skips the texture set.
        _selectedSkin = Mathf.Max(0, Mathf.Min(type, this.SkinTextures.Length - 1));
        if (SkinTextures.Length > 0)
        {
            SetSkinTexture(SkinTextures[_selectedSkin]);
        }
    }

    /// <summary>
    /// Maps texture names to renderers. Several names can share one renderer, one per texture that
    /// part can wear.
    /// </summary>
    private class CharacterPartType
    {
        public Dictionary<string, Renderer> partList;
    }

    /// <summary>
    /// Registers a texture name under its part type and maps it to the model renderer named by its
    /// part. Names whose part has no renderer are logged and left unregistered, and so is their
    /// part type, so they can never be shown or picked.
    /// </summary>
    private void AddPartEntry(string name)
    {
        var denomination = getItemDenomination(name);

        if (!string.IsNullOrEmpty(denomination.part))
        {
            string part = denomination.part;
            string part_type = denomination.part_type;
            CharacterPartType part_type_list;
            Renderer part_renderer = null;
            if (_characterParts.TryGetValue(part, out part_renderer))
            {
                if (!_partDatabase.TryGetValue(part_type, out part_type_list))
                {
                    part_type_list = new CharacterPartType();
                    part_type_list.partList = new Dictionary<string, Renderer>();
                    _partDatabase.Add(part_type, part_type_list);
                }
                // Throws if the same name is added twice to a type.
                part_type_list.partList.Add(name, part_renderer);
            }
            else
            {
                FTBDebug.LogError("AddPartEntry: Could not add part " + part + " renderer not found for config " + ConfigPrefix);
            }
        }
        else
        {
            FTBDebug.LogError("Invalid material entry name !" + name);
        }
    }

    /// <summary>
    /// Only "pelo-2" gets the transparent material. Every other renderer gets DefaultShader.
    /// </summary>
    private Material GetShaderForPart(string partname)
    {
        if (partname == "pelo-2")
        {
            return this.TransparentShader;
        }
        return this.DefaultShader;
    }

    /// <summary>
    /// Rebuilds both dictionaries from scratch, so _character must already be set by LoadCharacter.
    /// </summary>
    public void BuildCharacterDatabase()
    {
        _characterParts = new Dictionary<string, Renderer>();
        _partDatabase = new Dictionary<string, CharacterPartType>();

        //
        // sweep model parts
        //
        foreach (var ren in this._character.GetComponentsInChildren<Renderer>())
        {
            var partname = ren.gameObject.name;
            // A fresh instance gets a new material per renderer with DefaultTexture. A cached
            // instance keeps the materials and textures left from its earlier use.
            if (!_characterCached)
            {
                Material material = GetShaderForPart(ren.name);
                ren.material = new Material(material.shader);
                ren.material.mainTexture = DefaultTexture;
            }

            // Keyed by GameObject name, so a later renderer with the same name replaces an earlier
            // one.
            _characterParts[partname] = ren;
        }


        //
        // sweep material namelist
        //
        string materials_path = characterMaterialsPath;
        // _assetBundle is null when the prefab came from the inspector, so the list comes from the
        // non-bundle source.
        _materialEntries = MaterialListCache.GetMaterialNames(materials_path, this._assetBundle);
        _materialEntryCache = new Dictionary<string, MaterialEntryList.MaterialEntry>();

        foreach (var mat in _materialEntries.list)
        {
            AddPartEntry(mat.texture);
            // Add throws if the material list holds a texture name twice.
            _materialEntryCache.Add(mat.texture, mat);
        }

        //
        // complete materials without textures
        //
        foreach (var key in _characterParts.Keys)
        {
            // Takes the same part type rule as getItemDenomination: the text before the first '-'.
            string p = key.Split('-')[0];
            if (!this._partDatabase.ContainsKey(p))
            {
                // For example, renderer "x-1" of a type with no textures becomes "x-1_default",
                // part "x-1", type "x". Once that entry exists, other renderers of type "x" get
                // none, so only whichever is enumerated first can be shown. These names are not in
                // _materialEntryCache, so DoShowPart by name only logs a warning for them.
                AddPartEntry(key + "_default");
            }
        }

    }

    private GameObject GetFromCache()
    {
        if(_characterCache == null)
        {
            _characterCache = new Dictionary<string,GameObject>();
        }
        GameObject go = null;
        if (this._usedAssetBundles)
        {
            // When the bundle is used, the prefab comes from the bundle and replaces the
            // inspector prefab, also for a cached instance. Later code reads the character name
            // from this prefab.
            this.CharacterPrefab = (GameObject)_assetBundle.Load("jusuariocorrecto", typeof(GameObject));
        }
        // A hit reuses the instance made earlier for the same ConfigPrefix, possibly by another
        // Character component.
        if (_characterCache.TryGetValue(this.ConfigPrefix, out go))
        {
            _characterCached = true;
        }
        else
        {
            // Named after the prefab so the name does not carry Unity's "(Clone)" suffix.
            go = (GameObject)Instantiate(this.CharacterPrefab);
            go.name = this.CharacterPrefab.name;
            DontDestroyOnLoad(go);
            _characterCache.Add(ConfigPrefix, go);
            _characterCached = false;
        }

        // Reactivates an instance that OnDestroy deactivated when it was last released.
        go.SetActiveRecursively(true);

        return go;
    }

    public void LoadCharacter()
    {
        // The destroyed object may be the shared cached instance, so its dictionary entry goes
        // with it and GetFromCache makes a new one.
        if (this._character != null)
        {
            _characterCache.Remove(this.ConfigPrefix);
            Destroy(this._character);
        }

        // instantiate an object and add to hierarchy
        this._character = GetFromCache();
        // CharacterPrefab may have been replaced by the bundle prefab in GetFromCache. This name
        // selects the material and texture paths.
        this._characterName = this.CharacterPrefab.name;

        // add to hierarchy
        this._character.transform.parent = transform;
        // start at zero
        this._character.transform.localPosition = Vector3.zero;
        this._character.transform.localScale = Vector3.one;
        this._character.transform.localRotation = Quaternion.identity;

        // get animation component reference
        this._characterAnimation = this._character.GetComponent<Animation>();

        // Must follow GetFromCache, because it reads _character and _characterCached.
        this.BuildCharacterDatabase();
    }

    /// <summary>
    /// Disables renderers only. _characterConfig keeps its entries.
    /// </summary>
    public void HideAllParts()
    {
        foreach (var ren in this._characterParts.Values)
        {
            ren.enabled = false;
        }
    }


    /// <summary>
    /// hides all parts of the given part type
    /// </summary>
    /// <param name="type"></param>
    public void HidePartType(string type)
    {
        
        if (_partDatabase == null)
        {
            FTBDebug.LogError("Character:HidePartType: partDatabase is null for part" + type);
            return;
        }
        CharacterPartType part_type;

        if (_partDatabase.TryGetValue(type, out part_type))
        {
            foreach (var part in part_type.partList.Values)
            {
                if (part.enabled)
                {
                    // The entry is looked up per type, so its remote flag describes the last
                    // texture shown for the type. The release runs once for each enabled renderer
                    // of that type.
                    ConfigEntry config_entry = null;
                    
                    if (_characterConfig.TryGetValue(type, out config_entry))
                    {
                        if (config_entry.remote)
                        {

                            // Puts back the default texture before releasing the image, so the
                            // renderer no longer shows the released texture.
                            part.material.mainTexture = DefaultTexture;
                            ImageManager.Instance.ReleaseImage(config_entry.material, config_entry.version);
                        }
                    }
                    part.enabled = false;
                }
            }
        }
        else
        {
            Debug.LogWarning("HidePartType: Type not found " + type);
        }
    }

    /// <summary>
    /// The texture is found by name in the material list. Unknown names only log a warning.
    /// </summary>
    public void ShowPart(string part_type, string texture_name, bool hide_groups)
    {
        DoShowPart(part_type, texture_name);
        if (hide_groups)
        {
            HideShowPartGroups();
        }
    }

    /// <summary>
    /// The texture's own name is recorded as the config material. A null texture throws on
    /// texture.name.
    /// </summary>
    public void ShowPart(string part, Texture2D texture, bool hide_groups)
    {
        DoShowPart(part, texture, false, 0, texture.name);
        if (hide_groups)
        {
            HideShowPartGroups();
        }
    }

    public void ShowRemotePart(string part, string cdn, string image, int version)
    {
        // Every request raises the counter and clears readiness. The last callback, successful or
        // not, sets ready and runs the hide groups. A failed request only leaves its part as it was.
        _pendingRemoteTextures++;
        _characterReady = false;
        ImageManager.Instance.RequestImage(cdn, image, version, true, true, (status, texture) =>
                {
                    _pendingRemoteTextures--;
                    if (status == ImageManager.RequestStatus.DONE || status == ImageManager.RequestStatus.DONE_CACHED)
                    {
                        // Recording remote=true with the image name and version lets HidePartType
                        // release the image and lets the saved string request it again.
                        DoShowPart(part, texture, true, version, image);
                    }
                    else
                    {
                        Debug.LogWarning("Character:SetRemoteTexture: Could not set texture " + status);
                    }
                    if (_pendingRemoteTextures <= 0)
                    {
                        _characterReady = true;
                        //
                        // we may hide some points after the texture was set
                        // (a skate board texture hides the feet for example)
                        this.HideShowPartGroups();
                    }
                });
    }

    /// <summary>
    /// Sets the texture directly without recording anything in _characterConfig, so skin state is
    /// saved only through _selectedSkin.
    /// </summary>
    public void SetSkinTexture(Texture2D texture)
    {
        foreach (var p in SkinParts)
        {
            Renderer r = null;
            if (_characterParts.TryGetValue(p, out r))
            {
                r.material.mainTexture = texture;
            }
        }
    }

    /// <summary>
    /// Try to show part of the body
    /// </summary>
    /// <param name="type"></param>
    public void ShowPartType(string type)
    {
        // Enables every renderer of the type whatever texture each holds, and leaves
        // _characterConfig unchanged.
        CharacterPartType part_type;
        if (_partDatabase.TryGetValue(type, out part_type))
        {
            foreach (var part in part_type.partList.Values)
            {
                part.enabled = true;
            }
        }
        else
        {
            Debug.LogWarning("ShowPartType: Type not found " + type);
        }
    }

    /// <summary>
    /// Returns null when the name is not in the material list, such as "_default" names, or when
    /// loading fails.
    /// </summary>
    private Texture2D GetMaterialTexture(string part_material)
    {
        MaterialEntryList.MaterialEntry entry;

        if (this._materialEntryCache.TryGetValue(part_material, out entry))
        {
            Texture2D tex;

            if (this._assetBundle == null)
            {
                // Resources path such as "characters/<name>/textures/<texture>". Inside a bundle
                // the bare texture name is used.
                tex = (Texture2D)Resources.Load(this.characterTexturesPath + "/" + entry.texture, typeof(Texture2D));
            }
            else
            {
                tex = (Texture2D)_assetBundle.Load(entry.texture, typeof(Texture2D));
            }
            return tex;
        }
        return null;
    }

    private void DoShowPart(string part, string texture_name)
    {
        //
        // attempt to get the texture
        var tex = GetMaterialTexture(texture_name);
        if (tex != null)
        {
            ItemDenomination denomination = Character.getItemDenomination(texture_name);
            DoShowPart(denomination.part, tex, false, 0, texture_name);
        }
        else
        {
            Debug.LogWarning("DoShowPart(texture_name): Texture " + texture_name + " not found!");
        }

    }

    /// <summary>
    /// Shows a character part given the part name and the texture
    /// </summary>
    /// <param name="part"></param>
    /// <param name="texture"></param>
    private void DoShowPart(string part, Texture2D texture, bool remote, int version, string texturename)
    {
        // For example, part "x-2" gives type "x".
        string part_type = part.Split('-')[0];
        // get the part type

        // hide part type
        HidePartType(part_type);

        Renderer parent_ren = null;

        if (_characterParts.TryGetValue(part, out parent_ren))
        {
            // show part
            parent_ren.enabled = true;
            parent_ren.material.mainTexture = texture;
            // One entry per type, so showing another part of the same type replaces it.
            _characterConfig[part_type] = new ConfigEntry { remote = remote, material = texturename, version = version };
        }
        else
        {
            Debug.LogWarning("DoShowPart(Texture): Part " + part + " not found");
        }
    }

    /// <summary>
    /// Show random configuration
    /// </summary>

    public void ShowRandom()
    {

        // Picks one texture name per type uniformly. Random.Range with ints excludes the upper
        // bound. Lists are never empty, because a type is created with its first name.
        foreach (var part_list in _partDatabase)
        {
            List<string> part_key = new List<string>(part_list.Value.partList.Keys);
            string selected_key = part_key[Random.Range(0, part_key.Count)];
            DoShowPart(part_list.Key, selected_key);
        }

        //
        // sweep the character groups to hide other points
        //
        HideShowPartGroups();
    }

    /// <summary>
    /// Sets head, hair, skin and beard options
    /// </summary>
    public void SetSkinOptions(int cabeza, int pelo, int piel, int colorpelo, int barba, int colorbarba)
    {
        if (cabeza < 0 || cabeza >= Cabezas.Length)
        {
            FTBDebug.LogError("Character:SetSkinOptions: Cabeza invalida " + cabeza);
            return;
        }
        Cabeza cab = Cabezas[cabeza];
        if (pelo < 0 || pelo >= cab.Pelos.Length)
        {
            FTBDebug.LogError("Character:SetSkinOptions: Pelo Invalido "+pelo);
            return;
        }
        Pelo p = cab.Pelos[pelo];

        string skin_part = cab.Pieza;
        string hair_part = p.Pieza;

        // A hair Pieza of "hide" hides the whole "pelo" type instead of showing a texture.
        if(hair_part == "hide")
        {
            HidePartType("pelo");
        }
        else
        {
            if (colorpelo < 0 || colorpelo >= p.Texturas.Length)
            {
                FTBDebug.LogError("Character:SetSkinOptions: Color Pelo Invalido " + colorpelo);
                return;
            }
            ShowPart(hair_part, p.Texturas[colorpelo], false);
        }

        if (piel < 0 || piel >= cab.TexturasPiel.Length)
        {
            FTBDebug.LogError("Character:SetSkinOptions: Color Piel Invalido " + piel);
            return;
        }
        // Shows the head's skin part with the chosen texture. SetSkinType below separately puts
        // SkinTextures[piel] on SkinParts.
        ShowPart(skin_part, cab.TexturasPiel[piel], false);

        _selectedSkin = piel;
        _selectedHead = cabeza;
        _selectedHair = pelo;
        _selectedHairColor = colorpelo;
        _selectedBeard = barba;
        _selectedBeardColor = colorbarba;


        SetSkinType(piel);

        HideShowPartGroups();
    }

    /// <summary>
    /// Sets random character 
    /// </summary>
    /// <param name="seed"></param>
    public void ShowRandomWithSkin(int seed)
    {
        // Fixes Unity's global random sequence, so the same seed and database repeat the same
        // choices. This also affects any other code using UnityEngine.Random.
        UnityEngine.Random.seed = seed;
        foreach (var part_list in _partDatabase)
        {
            List<string> part_key = new List<string>(part_list.Value.partList.Keys);
            string selected_key = part_key[Random.Range(0, part_key.Count)];
            DoShowPart(part_list.Key, selected_key);
        }

        // These bounds are not tied to the Cabezas arrays. An out-of-range pick makes
        // SetSkinOptions log and return.
        int cabeza = Random.Range(0, NumHeads);
        int pelo = Random.Range(0, NumHairs);
        int piel = Random.Range(0, SkinTextures.Length);
        int colorpelo = Random.Range(0, NumColorHairs);
        int barba = Random.Range(0, NumBeards);
        int colorbarba = Random.Range(0, NumColorBeards);

        SetSkinOptions(cabeza, pelo, piel, colorpelo, barba, colorbarba);
        HideShowPartGroups();
    }

    /// <summary>
    /// Randomizes only a specific part
    /// </summary>
    /// <param name="part_name"></param>
    public void ShowRandomPart(string part_name)
    {
        CharacterPartType part_type;
        if (_partDatabase.TryGetValue(part_name, out part_type))
        {
            List<string> part_key = new List<string>(part_type.partList.Keys);
            string selected_key = part_key[Random.Range(0, part_key.Count)];
            DoShowPart(part_name, selected_key);
        }
        else
        {
            Debug.LogWarning("ShowRandomPart: Part type not found " + part_name);
        }
        HideShowPartGroups();
    }

    //
    // Callback delegate
    //
    public delegate void PartIndexCallback(string part_cat, string[] mat_array, int index);

    /// <summary>
    /// Selects a callback to access state and setup
    /// </summary>
    /// <param name="callback"></param>
    public void WithPartIndex(string part_cat, PartIndexCallback callback)
    {
        ConfigEntry cfg = null;
        if (_characterConfig.TryGetValue(part_cat, out cfg))
        {
            CharacterPartType ptype = null;

            if (this._partDatabase.TryGetValue(part_cat, out ptype))
            {
                string[] materials = new string[ptype.partList.Count];
                // The array follows the dictionary's key order, which is the index space passed to
                // the callback.
                ptype.partList.Keys.CopyTo(materials, 0);

                int found = -1;
                for (int k = 0; k < materials.Length; ++k)
                {
                    // string.CompareTo is culture-sensitive, so equality here follows the current
                    // culture.
                    if (materials[k].CompareTo(cfg.material) == 0)
                    {
                        found = k;
                        break;
                    }
                }

                if (found >= 0)
                {
                    if (callback != null)
                    {
                        callback(part_cat, materials, found);
                    }
                    else
                    {
                        FTBDebug.LogError("WithPartIndex: No callback supplied !");
                    }
                }
                else
                {
                    Debug.LogWarning("WithPartIndex: Unknow part spec " + cfg);
                }
            }
            else
            {
                Debug.LogWarning("WithPartIndex: Unknow part type " + part_cat);
            }
        }
        else
        {
            Debug.LogWarning("WithPartIndex: Unknow part type : " + part_cat);
        }

    }

    /// <summary>
    /// One denomination per recorded part type, including types hidden since they were recorded.
    /// </summary>
    public ItemDenomination[] GetCurrentItemDenominations()
    {
        List<ItemDenomination> ret = new List<ItemDenomination>();
        var denoms = _characterConfig.Values;
        foreach (ConfigEntry cfg in denoms)
        {
            ret.Add(getItemDenomination(cfg.material));
        }
        return ret.ToArray();
    }
    
    /// <summary>
    /// Groups are matched by full part name such as "x-2", not by type. The order follows
    /// _characterConfig, so a later group can show again what an earlier one hid.
    /// </summary>
    public void HideShowPartGroups()
    {
        int len = 0;
        HideGroup hide_group = null;
        foreach (var denomination in GetCurrentItemDenominations())
        {
            if (_hideGroupDict.TryGetValue(denomination.part, out hide_group))
            {
                len = hide_group.HideParts.Length;
                for (int j = 0; j < len; ++j)
                {
                    this.HidePartType(hide_group.HideParts[j]);
                }
                len = hide_group.ShowParts.Length;
                for (int j = 0; j < len; ++j)
                {
                    this.ShowPartType(hide_group.ShowParts[j]);
                }
            }
        }

    }

    public string GetConfigString()
    {
        return GetConfigString(_characterConfig);
    }

    /// <summary>
    /// Produces the character name, then one group per entry. For example, name "N" with local
    /// "x-2_a" of type "x" gives "N|x|False|0|x-2_a". bool.ToString writes "True"/"False", which is
    /// why ShowFromConfig lower-cases it. "cabeza" and "pelo" are skipped; LoadConfig restores head
    /// and hair through the stored indices instead.
    /// </summary>
    private string GetConfigString(Dictionary<string, ConfigEntry> config)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(_characterName);

        foreach (var part in config)
        {
            if (part.Key == "cabeza" || part.Key == "pelo")
            {
                continue;
            }
            sb.Append('|');
            sb.Append(part.Key);
            sb.Append('|');
            sb.Append(part.Value.remote);
            sb.Append('|');
            sb.Append(part.Value.version);
            sb.Append('|');
            sb.Append(part.Value.material);
        }
        return sb.ToString();
    }

    /// <summary>
    /// Any other category leaves the string empty. It is used only in ShowItem's warning text.
    /// </summary>
    public void ShowItem(Item it)
    {
        string strItem = string.Empty;
        switch (it.GetCategoria())
        {
            case EInventarioSlot.Balon:
                strItem = "balon";
                break;
            case EInventarioSlot.Botas:
                strItem = "botas";
                break;
            case EInventarioSlot.Camiseta:
                strItem = "camisa";
                break;
            case EInventarioSlot.Medias:
                strItem = "medias";
                break;
            case EInventarioSlot.Pantalon:
                strItem = "pantalon";
                break;
            case EInventarioSlot.Amuleto:
                strItem = "amuleto";
                break;
        }
        ShowItem(it, strItem);
    }
    

    public void ShowItem(Item it, string type)
    {
        if (it != null)
        {
            if (it.textura != null)
            {

                // Item textures always go through the remote path. The part comes from the texture
                // path.
                var p = getItemDenomination(it.textura.ruta);
                ShowRemotePart(p.part, Config.CDN, it.textura.ruta, it.textura.version);
            }
            else
            {
                Debug.LogWarning("ShowItem: No texture for item " + it.nombre);
            }
        }
        else
        {
            Debug.LogWarning("ShowItem: null item for " + type);
        }
    }

    public void ShowFromEquipo(Equipo equipo)
    {
        // Refused while remote requests are still pending. Once started, each item with a texture
        // raises the pending count again.
        if (_pendingRemoteTextures <= 0)
        {
            if (equipo != null)
            {
                ShowItem(equipo.camiseta, "camiseta");
                ShowItem(equipo.botas, "botas");
                ShowItem(equipo.medias, "medias");
                ShowItem(equipo.pantalon, "pantalon");
                ShowItem(equipo.amuleto, "amuleto");
                ShowItem(equipo.balon, "balon");
            }
        }
        else
        {
            Debug.LogWarning("ShowFromEquipo: Already setting texture from equipment! pending " + _pendingRemoteTextures);
        }
    }

    public void ShowFromConfig(string cfg)
    {
        var parts = cfg.Split('|');
        // parts 0 is the prefix, then groups of part type, remote, version and texture
        for (var j = 1; j < parts.Length; j += 4)
        {
            // For example, "N|x|True|3|x-2_a" gives j=1: type "x", remote "True", version 3,
            // texture "x-2_a". A truncated group throws IndexOutOfRangeException, a non-numeric
            // version throws FormatException, and remote values other than true or false are
            // skipped.
            var denomination = Character.getItemDenomination(parts[j + 3]);
            switch (parts[j + 1].ToLower())
            {
                case "true":
                    ShowRemotePart(denomination.part, Config.CDN, parts[j + 3], int.Parse(parts[j + 2]));
                    break;
                case "false":
                    DoShowPart(parts[j], parts[j + 3]);
                    break;
            }
        }
        HideShowPartGroups();
    }

    /// <summary>
    /// Changes textures only. Enabled renderers and _characterConfig stay as they were, so a later
    /// save still writes the earlier textures.
    /// </summary>
    public void SetOverrideMaterial()
    {
        foreach (var ren in this._characterParts.Values)
        {
            ren.material.mainTexture = DefaultTexture;
        }
    }

    /// <summary>
    /// The wrap mode is set on the clip itself, so it persists for later plays. The speed is
    /// applied to every state, not only this clip.
    /// </summary>
    public void PlayAnimation(string anim, bool loop, float cross_time, float animationSpeedup, bool random_start)
    {
        if (_characterAnimation != null)
        {
            AnimationClip clip = _characterAnimation.GetClip(anim);
            if (clip != null)
            {
                WrapMode wr_mode = WrapMode.Once;
                if (loop)
                {
                    Debug.Log("Will loop animation " + anim);
                    wr_mode = WrapMode.Loop;
                }
                clip.wrapMode = wr_mode;
                if (random_start)
                {
                    // Starts at a random point in [0, length] so several idle characters are not
                    // in step.
                    _characterAnimation[anim].time = UnityEngine.Random.Range(0, _characterAnimation[anim].length);
                }
                foreach (AnimationState state in _characterAnimation)
                {
                    state.speed = animationSpeedup;
                }
                if (cross_time <= 0)
                {
                    _characterAnimation.Play(anim, AnimationPlayMode.Stop);
                }
                else
                {
                    // PlayMode.StopAll fades out every other animation in this component.
                    _characterAnimation.CrossFade(anim, cross_time, PlayMode.StopAll);
                }
            }
            else
            {
                Debug.LogWarning("PlayAnimation: animation not found: " + anim);
            }
        }
        else
        {
            Debug.LogWarning("PlayAnimation: current character does not support animations");
        }
    }

    /// <summary>
    /// Crossfades over 0.01 seconds without resetting the clip's time, so it continues from
    /// wherever the state stands.
    /// </summary>
    public void ResumeAnimation(string anim, bool loop)
    {
        if (_characterAnimation != null)
        {
            AnimationClip clip = _characterAnimation.GetClip(anim);
            if (clip != null)
            {
                WrapMode wr_mode = WrapMode.Once;
                if (loop)
                {
                    wr_mode = WrapMode.Loop;
                }
                clip.wrapMode = wr_mode;
                _characterAnimation.CrossFade(anim, 0.01f, PlayMode.StopAll);
            }
            else
            {
                Debug.LogWarning("ResumeAnim: animation not found: " + anim);
            }
        }
        else
        {
            Debug.LogWarning("ResumeAnimation: current character does not support animations");
        }
    }


    public void StopAllAnims()
    {
        if (_characterAnimation)
        {
            _characterAnimation.Stop();
        }
    }

    public void StopAnim(string anim)
    {
        if (_characterAnimation)
        {
            AnimationClip clip = _characterAnimation.GetClip(anim);
            if (clip != null)
            {
                _characterAnimation.Stop(anim);
            }
            else
            {
                Debug.LogWarning("StopAnim: anim does not exists: " + anim);
            }
        }
    }

    /// <summary>
    /// Returns if animation is playing
    /// </summary>
    /// <returns></returns>
    public bool IsPlaying()
    {
        if (_characterAnimation)
        {
            return _characterAnimation.isPlaying;
        }
        else
        {
            return false;
        }
    }

    public bool IsPlaying(string anim)
    {
        if (_characterAnimation)
        {
            AnimationClip clip = _characterAnimation.GetClip(anim);
            if (clip != null)
            {
                return _characterAnimation.IsPlaying(anim);
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    public void StopIdle()
    {
        // String-based StopCoroutine only stops coroutines started by name, which matches how
        // GoIdle starts it.
        StopCoroutine("IdleAnimation");
        StopAllAnims();
    }

    public void GoIdle()
    {
        // Each call starts another coroutine, so calling twice without StopIdle runs two idle
        // loops.
        StartCoroutine("IdleAnimation");
    }


    void Update()
    {
        if (DoOptimize)
        {
            Optimize();
            this.DoOptimize = false;
        }
    }

    void Optimize()
    {


    }

    private IEnumerator IdleAnimation()
    {
        PlayAnimation(IdleAnimationName, true, 0, 1, true);
        string current_anim = string.Empty;
        // With no accents the first PlayAnimation above is all that happens.
        int accents_len = this.IdleAnimationAccents.Length;
        if (accents_len > 0)
        {
            while (true)
            {
                // The first pass has an empty name, which has no clip, so it starts at once.
                // Afterwards it waits until the accent ends.
                if (!IsPlaying(current_anim))
                {
                    PlayAnimation(this.IdleAnimationName, true, 0.5f, 1, false);
                    // Integer Range gives whole seconds from 4 to 9.
                    yield return new WaitForSeconds(Random.Range(4, 10));
                    current_anim = IdleAnimationAccents[Random.Range(0, accents_len)];
                    PlayAnimation(current_anim, false, 0.5f, 1, false);
                }
                yield return null;
            }
        }
        else
        {
            yield break;
        }

    }


    //
    // IO
    //

    public void ClearConfig()
    {
        // With an empty prefix nothing is stored, so there is nothing to delete.
        if (!string.IsNullOrEmpty(ConfigPrefix))
        {
            PlayerPrefs.DeleteKey("CharacterConfig_" + ConfigPrefix);
            PlayerPrefs.DeleteKey("CharacterConfigSkin_" + ConfigPrefix);
            PlayerPrefs.DeleteKey("CharacterConfigHead_" + ConfigPrefix);
            PlayerPrefs.DeleteKey("CharacterConfigHair_" + ConfigPrefix);
            PlayerPrefs.DeleteKey("CharacterConfigHairColor_" + ConfigPrefix);
            PlayerPrefs.DeleteKey("CharacterConfigBeard_" + ConfigPrefix);
            PlayerPrefs.DeleteKey("CharacterConfigBeardColor_" + ConfigPrefix);
        }
    }

    /// <summary>
    /// Returns true only when a non-empty config string was stored. Failures inside SetSkinOptions
    /// do not change the result, and missing integer keys read as 0.
    /// </summary>
    public bool LoadConfig()
    {
        if (!string.IsNullOrEmpty(ConfigPrefix))
        {
            bool load_ok = false;

            string cfg = PlayerPrefs.GetString("CharacterConfig_" + ConfigPrefix, string.Empty);
            if (!string.IsNullOrEmpty(cfg))
            {
                ShowFromConfig(cfg);
                load_ok = true;
            }

            if (load_ok)
            {
                var skin = PlayerPrefs.GetInt("CharacterConfigSkin_" + ConfigPrefix, 0);
                var cabeza = PlayerPrefs.GetInt("CharacterConfigHead_" + ConfigPrefix, 0);
                var pelo = PlayerPrefs.GetInt("CharacterConfigHair_" + ConfigPrefix, 0);
                var hcolor = PlayerPrefs.GetInt("CharacterConfigHairColor_" + ConfigPrefix, 0);
                var barba_tipo = PlayerPrefs.GetInt("CharacterConfigBeard_" + ConfigPrefix, 0);
                var barba_color = PlayerPrefs.GetInt("CharacterConfigBeardColor_" + ConfigPrefix, 0);
                
                SetSkinOptions(cabeza, pelo, skin, hcolor, barba_tipo, barba_color);
                return load_ok;
            }
        }
        return false;
    }

    public void SaveConfig()
    {

        // Without a prefix nothing is written.
        if (!string.IsNullOrEmpty(ConfigPrefix))
        {
            string cfg = GetConfigString();
            Debug.Log("Character config is " + cfg);

            //
            // save configuration
            //

            PlayerPrefs.SetString("CharacterConfig_" + ConfigPrefix, cfg);
            PlayerPrefs.SetInt("CharacterConfigSkin_" + ConfigPrefix, this._selectedSkin);
            PlayerPrefs.SetInt("CharacterConfigHead_" + ConfigPrefix, this._selectedHead);
            PlayerPrefs.SetInt("CharacterConfigHair_" + ConfigPrefix, this._selectedHair);
            PlayerPrefs.SetInt("CharacterConfigHairColor_" + ConfigPrefix, this._selectedHairColor);
            PlayerPrefs.SetInt("CharacterConfigBeard_" + ConfigPrefix, this._selectedBeard);
            PlayerPrefs.SetInt("CharacterConfigBeardColor_" + ConfigPrefix, this._selectedBeardColor);
        }
    }

    /// <summary>
    /// Returns the part type names, in dictionary key order.
    /// </summary>
    public string[] GetPartList()
    {
        string[] result = new string[_partDatabase.Count];
        _partDatabase.Keys.CopyTo(result, 0);
        return result;
    }

    // If prefab was set then execute instantly
    // Otherwise start downloading the asset bundle
    private IEnumerator TryLoadCharacter()
    {
        this._characterReady = false;

        // Polls every 0.1 seconds until Config.ConfigActual is set.
        while (Config.ConfigActual == null)
        {
            yield return new WaitForSeconds(0.1f);
        }

        if (CharacterPrefab == null)
        {
            if (string.IsNullOrEmpty(BundleName))
            {
                FTBDebug.LogError("Character:TryLoadCharacter: Asset Bundle not set, won't load !");
                yield break;
            }
            // The bundle is fetched from Config.CDN. SetAssetBundle reports the result.
            FTB.AssetBundleManager.Instance.LoadAssetBundle(BundleName, Config.CDN, 0, false, SetAssetBundle);
            float td = Time.time;
            // SetAssetBundle sets the loaded flag on success and on failure. After a failure
            // _usedAssetBundles stays false and CharacterPrefab stays null, so nothing is loaded.
            while (!this._assetBundleLoaded)
            {
                yield return null;
            }
            if (!this._usedAssetBundles)
            {
                FTBDebug.LogError("Character:TryLoadCharacter: Asset Bundle failed, won't load !");
                yield break;
            }
            Debug.Log("Downloaded asset bundle in " + (Time.time - td));
        }

        LoadCharacter();
        // Starts with every renderer disabled, so only parts chosen below become visible.
        HideAllParts();

        //
        // wait for config configuration
        //
        while (string.IsNullOrEmpty(Config.CDN))
        {
            yield return null;
        }

        if (DoLoadConfig)
        {
            if (!LoadConfig())
            {
                SetOverrideMaterial();
            }
        }
        else
        {
            //
            // show all parts
            //
            ShowRandom();
            SetOverrideMaterial();
        }
        

        // The "balon" type is hidden after any configuration is applied.
        HidePartType("balon");

        GoIdle();

        // Set after all setup. A remote request started above may clear it again until its
        // callback arrives.
        this._characterReady = true;

    }

    /// <summary>
    /// Use this for initialization
    /// </summary>

    void Start()
    {
        // Created before the loading coroutine, so show and hide calls made during loading find
        // these dictionaries.
        this._characterConfig = new Dictionary<string, ConfigEntry>();
        this._hideGroupDict = new Dictionary<string, HideGroup>();

        // HideGroups must not be null, and a duplicate Name makes Add throw.
        for (int i = 0; i < this.HideGroups.Length; ++i)
        {
            HideGroup group = HideGroups[i];
            _hideGroupDict.Add(group.Name, group);
        }

        StartCoroutine("TryLoadCharacter");
    }

    void OnDestroy()
    {
        // Destroy character
        if (_character != null)
        {
            // DetachChildren detaches every child of that parent, not only the character.
            if (_character.transform.parent != null)
            {
                _character.transform.parent.DetachChildren();
            }
            Debug.Log("Deactivating character !");
            // The instance is not destroyed. It is moved away and deactivated so it stays in the
            // static cache for the next Character with the same prefix.
            this._character.transform.position = Vector3.one * 10000.0f;
            _character.SetActiveRecursively(false);
        }
    }


    /// <summary>
    /// Name is matched against full part names, while HideParts and ShowParts hold part types.
    /// </summary>
    [System.Serializable]
    public class HideGroup
    {
        public string Name;
        public string[] HideParts;
        public string[] ShowParts;
    }

    /// <summary>
    /// material holds a texture name for local parts and the image path for remote ones. version is
    /// 0 for local parts.
    /// </summary>
    private class ConfigEntry
    {
        public bool remote;
        public string material;
        public int version;
    }

    /// <summary>
    /// A Pieza of "hide" hides the hair type. Texturas is indexed by the hair colour option.
    /// </summary>
    [System.Serializable]
    public class Pelo
    {
        public string Pieza;
        public Texture2D[] Texturas;
    }


    /// <summary>
    /// Pieza is the head's skin part, TexturasPiel is indexed by the skin option, and Pelos by the
    /// hair option.
    /// </summary>
    [System.Serializable]
    public class Cabeza
    {
        public string Pieza;
        public Texture2D[] TexturasPiel;
        public Pelo[] Pelos;
        public Pelo[] Vellos;
    }
}
