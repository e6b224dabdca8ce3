/*
 * Fills an icon and an info label either from a placed map object or from a unit definition. Both
 * write-only setters build the icon name by appending "_1" to an id, so "X" becomes "X_1". Either
 * component may be left unassigned.
 */
using UnityEngine;

namespace OBREZA {
    public class InfoDisplay : MonoBehaviour, IUnitDefinitionDisplay, IMapObjectDisplay
    {
        [SerializeField]
        UISprite iconSprite;

        [SerializeField]
        UILabel infoLabel;
    
        MapObject _mapObject;
        public MapObject mapObject {
            set {
                _mapObject = value;
            
                if (iconSprite) {
                    // A map object's icon comes from its unit's id, not from its own idString.
                    iconSprite.spriteName = _mapObject.unit.idString + "_1";
                }
            
                if (infoLabel) {
                    // Set text
                    string t = string.Empty;
                    t += _mapObject.idString + "\n\n";
                    // Shows the object's actual level, with the id above it after a blank line.
                    t += "Level " + _mapObject.level;
                    infoLabel.text = t;
                }
            }
        }

        UnitDefinition _definition;
        public UnitDefinition definition {
            set {
                _definition = value;
            
                if (iconSprite) {
                    iconSprite.spriteName = _definition.idString + "_1";
                }
            
                if (infoLabel) {
                    // Set text
                    string t = string.Empty;
                    t += _definition.name + "\n\n";
                    // A bare definition always reads as level 1.
                    t += "Level 1";
                    infoLabel.text = t;
                }
            }
        }
    }
}
