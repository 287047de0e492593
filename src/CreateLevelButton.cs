/*
 * Editor-time tool that draws two buttons on screen. "Create Level" walks every GameObject in the
 * scene and skips a fixed set of names. It asks each remaining object's first IOriginator
 * component for a memento and writes the whole list with BinaryFormatter to
 * Resources/SerializadedLevels/<scene name>.bytes under the data path. LevelManager later loads
 * these assets and splits their names on '_', so a scene named "1_5" becomes package 1, level
 * number 5. "restart" calls Die on the Player object's Player component.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using UnityEngine;
using FrozenFramework.Patterns;

public class CreateLevelButton : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {

    }

    public void OnGUI()
    {
        if (GUI.Button(new Rect(0, 0, 100, 20), "Create Level"))
        {
            // Returns plain Objects, which is why each one is cast to GameObject further down.
            var objects = GameObject.FindSceneObjectsOfType(typeof(GameObject));
            var mementos = new List<IMemento>();
            foreach (var obj in objects)
            {
                var name = obj.name;
                // Names matched exactly or by prefix, and anything ending in "Camera", are left
                // out of the saved level; every other object must carry an IOriginator.
                if (name == "Main Camera" ||
                    name.StartsWith("Shadow") ||
                    name == "CreateLevelButton" ||
                    name == "InsideCollider" ||
                    name == "SpriteAnimationPump" ||
                    name == "SuperEyes" ||
                    name == "Eyes" ||
                    name == "GamePlaySpriteManager" ||
                    name == "GamePlayBackgroundSpriteManager" ||
                    name == "GamePlayFrontgroundSpriteManager" ||
                    name == "GamePlayBackgroundCamera" ||
                    name == "GamePlayFrontgroundCamera"||
                    name.StartsWith("PistonBot") ||
                    name == "HornPoint" ||
                    name == "BossX2Horn" ||
                    name == "BossX2ShootTarget" ||
                    name == "BossX2ShootTrigger" ||
                    name == "BossX2WalkTrigger" ||
                    name == "BossX2SawTarget" ||
                    name == "BossX2SawTrigger" ||
                    name.StartsWith("BossX2Saw") ||
                    name == "SawPoint" ||
                    name == "RightCollider" ||
                    name == "LeftCollider" ||
                    name == "GamePlayWallBackgroundCamera" ||
                    name == "GamePlayWallBackgroundSpriteManager"||
                    name == "Talk"||
                    name == "VortexBase" ||
                    name == "VortexJail" ||
                    name == "Hedgehog1" ||
                    name == "Hedgehog2" ||
                    name == "Hedgehog3" ||
                    name == "Shield"||
                    name == "ShieldAffectedCollider" ||
                    name == "MenusCamera" ||
                    name == "OpenCollider" ||
                    name.StartsWith("CircularSawPath") ||
                    name.StartsWith("CircularSawMini")||
                    name.EndsWith("Camera") ||
                    name == "BossX3Missile" ||
                    name.StartsWith("BossX3Beam") ||
                    name == "Launch"
                   )
                {
                    continue;
                }

                GameObject gameObj = (GameObject)obj;
                // Only the first component that implements IOriginator supplies the memento; any
                // further ones are ignored.
                Component[] components = gameObj.GetComponents(typeof(IOriginator));
                IOriginator originator = null;

                foreach (Component component in components)
                {
                    if (component is IOriginator)
                    {
                        originator = (IOriginator)component;
                        break;
                    }
                }

                if (originator == null)
                {
                    // One object without an originator aborts the whole export before any file is
                    // touched.
                    throw new Exception(name + " dont have originator");
                }

                mementos.Add(originator.CreateMemento());
            }
    
            // Make file in the serialized levels resources directory
            string path = Application.dataPath + "/Resources/SerializadedLevels/" + Application.loadedLevelName + ".bytes";
            // File.OpenWrite does not truncate an existing file, so the old level is deleted
            // first; otherwise a shorter new file would keep trailing bytes from the previous one.
            File.Delete(path);
            Stream stream = File.OpenWrite(path);

            // Serialize level objects as binary
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            // The serialized graph is a List<IMemento>, the shape LevelManager casts back to
            // IList<IMemento> when it loads the level.
            binaryFormatter.Serialize(stream, mementos);
            stream.Close();
            Debug.Log("Serialization complete:" + path);
        }
        if (GUI.Button(new Rect(120, 0, 100, 20), "restart"))
        {
            // GameObject.Find returns null when no object is named Player, and the GetComponent
            // call then throws.
            GameObject.Find("Player").GetComponent<Player>().Die();
        }
    }
}
