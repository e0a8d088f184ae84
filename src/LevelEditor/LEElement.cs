/*
 * Holds the editor settings for an element on a level cell and maps them to panel controls, to
 * JSON under the cell's "element" key, and to a sprite. The meaning of _subType depends on the
 * type: a button group ID, an add-step count, an alternater state, a clock's times, or a variant
 * for jelly, mushroom and bomb. Serialization drops default values and raises trigger HP by 100,
 * and deserialization undoes both. UpdateView builds the sprite name from the fields, stretches
 * books and big bombs over their span, and badges buttons and clocks with their ID. Mouse and
 * antique box sprites also depend on the collection sharing the cell.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using QuabeRex.Utils;
using UnityEngine.Events;
using UnityEngine.UI;
using Dropdown = UnityEngine.UI.Dropdown;
using DropdownEvent = UnityEngine.UI.Dropdown.DropdownEvent;

namespace LevelEditor {
	public class LEElement : LECellProperty {
		[SerializeField]
		private ElementType _type;
		public ElementType type {
			get { return _type; }
		}

		[SerializeField]
		private int _subType = 0;
		[SerializeField]
		private ElementColor _color;
		
		// 血量
		[SerializeField]
		private int _hp = 1;

		[SerializeField]
		private int _rowSpan = 1;

		[SerializeField]
		private int _colSpan = 1;

		[SerializeField]
		private ElementColor _targetColor = ElementColor.None;
		[SerializeField]
		private int _targetNum = 0;
		[SerializeField]
		private int _colorGroupId = 0;


		/// <summary>
		/// Bounds of the Step Num dropdown. The chosen index is stored as _subType = index + 1, so
		/// step counts run from 1 to 5.
		/// </summary>
		const int _maxAddStep = 5;
		const int _minAddStep = 1;

		// 属性面板名称
		public override string PropertyName ()
		{
			return "Element";
		}

		/// <summary>
		/// For AddStep, the subtype is forced to 1 whatever is passed. The view redraws only once
		/// _isStarted is set, so earlier calls just store the values.
		/// </summary>
		public void SetData(ElementType type, int subtype = 0, ElementColor color = ElementColor.None, int hp = 1, int rowSpan = 1, int colSpan = 1, ElementColor targetColor = ElementColor.None, int targetNum = 0, int colorGroupId = 0) {
			_type = type;
			_subType = subtype;
			_color = color;
			_hp = hp;
			_rowSpan = rowSpan;
			_colSpan = colSpan;
			_targetColor = targetColor;
			_targetNum = targetNum;
			_colorGroupId = colorGroupId;
			if (_type == ElementType.AddStep) {
				_subType = 1;
			}
			if (_isStarted) {
				UpdateView();
			}
		}

		// 判断相等
		public override bool Equals(LECellProperty other) {
			if (other is LEElement) {
				LEElement e = other as LEElement;
				return e._type == _type && e._subType == _subType && e._color == _color && e._hp == _hp && e._rowSpan == _rowSpan && e._colSpan == _colSpan && e._targetColor == _targetColor && e._targetNum == _targetNum && e._colorGroupId == _colorGroupId;
			}
			return false;
		}

		// 获取属性面板的视图
		public override List<RectTransform> GetPropertyInfoView (bool includeTitle)
		{
			List<RectTransform> ret = base.GetPropertyInfoView (true);
			{
				// 血量下拉框
				int minHP = isTrigger(_type) ? 0 : 1;
				// Triggers may have 0 HP; other types need at least 1. The dropdown appears only
				// when the configured maximum exceeds that minimum, and its index is offset by it:
				// for a non-trigger, index 2 stores HP 3.
				int maxHP = GameConfig.GetMaxHP(_type, _subType);
				if (maxHP > minHP) {
					PropertyDropdownView typeView = PropertyViewManager.Current.CreateDropdownView();
					DropdownEvent typeEvent = new DropdownEvent ();
					typeEvent.AddListener (delegate (int index) {
						_hp = minHP + index;
					});
					typeView.SetView ("HP", minHP, maxHP, _hp - minHP, typeEvent);
					ret.Add (typeView.transform as RectTransform);
				}
			}
			
			if (_type == ElementType.Button) {
				// Group ID 输入框
				PropertyInputView buttonGroupIdView = PropertyViewManager.Current.CreateInputView();
				// The group ID lives in _subType, which the button sprite name skips and the ID
				// badge shows.
				buttonGroupIdView.SetView ("Group ID", _subType.ToString(), true, delegate(string str){
						_subType = buttonGroupIdView.numberValue;
					});
				ret.Add (buttonGroupIdView.transform as RectTransform);
			}

			
			PropertyInputView rowSpanView = null;
			PropertyInputView colSpanView = null;
			// Book span inputs store the typed number without clamping and then resync the other
			// span field. Each lambda reads the other view's variable, which is assigned before
			// any edit can fire.
			if (_type == ElementType.Book) {
				// Row Span 输入框
				rowSpanView = PropertyViewManager.Current.CreateInputView ();
				rowSpanView.SetView ("Row Span", _rowSpan.ToString (), true, delegate (string str) {
					_rowSpan = rowSpanView.numberValue;
					if (rowSpanView.numberValue != _rowSpan) {
						rowSpanView.SetInputValue (_rowSpan.ToString ());
					} else if (colSpanView.numberValue != _colSpan) {
						colSpanView.SetInputValue (_colSpan.ToString ());
					}
				});
				ret.Add (rowSpanView.transform as RectTransform);
			}

			if (_type == ElementType.Book) {
				// Col Span 输入框
				colSpanView = PropertyViewManager.Current.CreateInputView ();
				colSpanView.SetView ("Col Span", _colSpan.ToString (), true, delegate (string str) {
					_colSpan = colSpanView.numberValue;
					if (colSpanView.numberValue != _colSpan) {
						colSpanView.SetInputValue (_colSpan.ToString ());
					} else if (rowSpanView.numberValue != _rowSpan) {
						rowSpanView.SetInputValue (_rowSpan.ToString ());
					}
				});
				ret.Add (colSpanView.transform as RectTransform);
			}
			
			if (_type == ElementType.Book) {
				// 目标颜色下拉框
				PropertyDropdownView targetColorView = PropertyViewManager.Current.CreateDropdownView();
				DropdownEvent targetColorEvent = new DropdownEvent ();
				// The index is cast straight to ElementColor, so option positions line up with
				// enum values.
				targetColorEvent.AddListener (delegate (int index) {
					_targetColor = (ElementColor)index;
				});
				targetColorView.SetView ("Target Color", _elementColorSgtring, (int)_targetColor, targetColorEvent);
				ret.Add (targetColorView.transform as RectTransform);

				// Target Num 输入框
				PropertyInputView targetNumView = PropertyViewManager.Current.CreateInputView ();
				targetNumView.SetView ("Target Num", _targetNum.ToString (), true, delegate (string str) {
						_targetNum = targetNumView.numberValue;
						if (targetNumView.numberValue != _targetNum) {
							targetNumView.SetInputValue (_targetNum.ToString ());
						}
					});
				ret.Add (targetNumView.transform as RectTransform);
			}

			if (_type == ElementType.AddStep) {
				// 步数下拉框
				PropertyDropdownView addStepNumView = PropertyViewManager.Current.CreateDropdownView();
				DropdownEvent addStepNumEvent = new DropdownEvent ();
				addStepNumEvent.AddListener (delegate (int index) {
					_subType = index + 1;
				});
				addStepNumView.SetView ("Step Num", _minAddStep, _maxAddStep, _subType - 1, addStepNumEvent);
				ret.Add (addStepNumView.transform as RectTransform);
			}					
			else if (_type == ElementType.Jelly && _subType == 1) {
				// 颜色组下拉框
				PropertyDropdownView addStepNumView = PropertyViewManager.Current.CreateDropdownView();
				DropdownEvent addStepNumEvent = new DropdownEvent ();
				addStepNumEvent.AddListener (delegate (int index) {
					_colorGroupId = index;
				});
				// A subtype-1 jelly gets a colour-group picker from 0 to 10. The chosen group is
				// appended to its sprite name and saved only for this variant.
				addStepNumView.SetView ("Target Color", 0, 10, _colorGroupId, addStepNumEvent);
				ret.Add (addStepNumView.transform as RectTransform);
			}
			else if (_type == ElementType.Climber) {
				PropertyDropdownView targetColorView = PropertyViewManager.Current.CreateDropdownView();
				DropdownEvent targetColorEvent = new DropdownEvent ();
				targetColorEvent.AddListener (delegate (int index) {
					_color = (ElementColor)index;
				});
				// The climber's colour goes into _color, and its sprite name uses the colour's
				// numeric value.
				targetColorView.SetView ("Target Color", _elementColorSgtring, (int)_color, targetColorEvent);
				ret.Add (targetColorView.transform as RectTransform);
			}
			else if (_type == ElementType.Alternater) {
				PropertyDropdownView alternaterView = PropertyViewManager.Current.CreateDropdownView();
				DropdownEvent alternaterViewEvent = new DropdownEvent ();
				alternaterViewEvent.AddListener (delegate (int index) {
					_subType = index;
				});
				// Status 0 draws the closed sprite and 1 the open one.
				alternaterView.SetView ("Status", _alternaterStatusString, _subType, alternaterViewEvent);
				ret.Add (alternaterView.transform as RectTransform);
			}
			else if (_type == ElementType.Lock || _type == ElementType.Clock) {
				// Clock also matches this branch, so a clock shows both a colour picker and the
				// Times input below.
				PropertyDropdownView lockView = PropertyViewManager.Current.CreateDropdownView();
				DropdownEvent lockViewEvent = new DropdownEvent ();
				lockViewEvent.AddListener (delegate (int index) {
					_color = (ElementColor)index;
				});
				lockView.SetView ("Color", _elementColorSgtring, (int)_color, lockViewEvent);
				ret.Add (lockView.transform as RectTransform);
			}

			if (_type == ElementType.Clock) {
				// 次数输入框
				PropertyInputView clockTimesView = PropertyViewManager.Current.CreateInputView();
				clockTimesView.SetView ("Times", _subType.ToString(), true, delegate(string str){
						_subType = clockTimesView.numberValue;
					});
				ret.Add (clockTimesView.transform as RectTransform);
			}

			// When the caller wants no title and only the base entry was added, that entry is
			// destroyed and an empty list is returned.
			if (!includeTitle && ret.Count == 1) {
				GameObject.Destroy(ret[0].gameObject);
				ret.Clear();
			}
			return ret;
		}
		
		// 复制数据
		public override bool CopyFrom(LECellProperty other) {
			// A null or non-element source returns false. Otherwise all nine fields are copied raw
			// before the base copy.
			LEElement e = other as LEElement;
			if (e == null) {
				return false;
			}
			_type = e._type;
			_subType = e._subType;
			_color = e._color;
			_hp = e._hp;
			_rowSpan = e._rowSpan;
			_colSpan = e._colSpan;
			_targetColor = e._targetColor;
			_targetNum = e._targetNum;
			_colorGroupId = e._colorGroupId;
			return base.CopyFrom(other);
		}

		// 是否可反序列化
		public override bool CanDeserialize(MTJSONObject cellData) {
			return cellData["element"] != null;
		}

		// 反序列化
		public override bool Deserialize(MTJSONObject cellData) {
			MTJSONObject saveData = cellData["element"];
			if (saveData != null) {
				_type = (ElementType)saveData["type"].i;
				// Optional keys fall back to defaults when missing, matching the values Serialize
				// leaves out.
				_subType = saveData.GetInt("subType", 0);
				_color = (ElementColor)saveData.GetInt("color", 0);
				// Bombs drop any stored colour on load.
				if (_type == ElementType.Bomb) {
					_color = ElementColor.None;
				}
				_hp = saveData.GetInt("hp", 1);
				// Trigger HP is saved 100 higher, so a stored 102 loads as 2.
				if (isTrigger(_type)) {
					_hp -= 100;
				}
				_rowSpan = saveData.GetInt("rowSpan", 1);
				_colSpan = saveData.GetInt("colSpan", 1);
				
				_targetColor = (ElementColor)saveData.GetInt("targetColor", 0);
				_targetNum = saveData.GetInt("targetNum", 0);
				_colorGroupId = saveData.GetInt("colorGroupId", 0);

				return base.Deserialize(cellData);
			}
			return false;
		}

		// 序列化
		public override bool Serialize(MTJSONObject cellData) {
			MTJSONObject elementData = cellData["element"];
			if (elementData == null || !elementData.isDict) {
				elementData = MTJSONObject.CreateDict();
				cellData.Add("element", elementData);
			}
			
			elementData.Set("type", (int)_type);

			// Default values are removed rather than written: a subtype of 0 or less, no colour,
			// HP of 1 or less, and spans of 1 or less.
			if (_subType > 0) {
				elementData.Set("subType", _subType);
			} else {
				elementData.Remove("subType");
			}
			
			if (_color != ElementColor.None) {
				elementData.Set("color", (int)_color);
			} else {
				elementData.Remove("color");
			}

			int realHP = _hp;
			// Restores the 100 offset for triggers, so any trigger HP of 0 or more exceeds 1 and
			// is written. For example, HP 0 saves as 100.
			if (isTrigger(_type)) {
				realHP = _hp + 100;
			}
			if (realHP > 1) {
				elementData.Set("hp", realHP);
			} else {
				elementData.Remove("hp");
			}
			if (_rowSpan > 1) {
				elementData.Set("rowSpan", _rowSpan);
			} else {
				elementData.Remove("rowSpan");
			}
			if (_colSpan > 1) {
				elementData.Set("colSpan", _colSpan);
			} else {
				elementData.Remove("colSpan");
			}
			// A target number is kept only alongside a target colour.
			if (_targetColor != ElementColor.None) {
				elementData.Set("targetColor", (int)_targetColor);
				elementData.Set("targetNum", _targetNum);
			} else {
				elementData.Remove("targetColor");
				elementData.Remove("targetNum");
			}
			if (_type == ElementType.Jelly && _subType == 1) {
				elementData.Set("colorGroupId", _colorGroupId);
			} else {
				elementData.Remove("colorGroupId");
			}

			return base.Serialize(cellData);
		}

		// 从关卡中删除自己
		public override void RemoveSelfFromCellData(MTJSONObject cellData) {
			cellData.Remove("element");
		}

		/// <summary>
		/// Matches a palette config on type, subtype and colour only. HP, spans and targets are
		/// ignored.
		/// </summary>
		public bool IsSameType(ElementConfig config) {
			return _type == config.type && _subType == config.subType && _color == config.color;
		}

		private Sprite CreateSprite() {
			// The default name is type, then subtype (except for buttons and clocks), colour, HP,
			// and the colour group for subtype-1 jelly. For example, Jelly_1_<colour>_2_3 is
			// subtype 1, HP 2, group 3. Later branches replace this name for specific types.
			// Alternater or mushroom subtypes other than 0 or 1, and bombs other than subtype 8,
			// keep the default name.
			string spriteName = _type.ToString();
			if (_subType > 0) {
				if (_type != ElementType.Button && _type != ElementType.Clock) {
					spriteName += "_" + _subType;
				}
			}
			spriteName += "_" + _color.ToString();
			spriteName += "_" + _hp;
			if (_type == ElementType.Jelly && _subType == 1) {
				spriteName += "_" + _colorGroupId;
			}
			if (_type == ElementType.AntiqueBox) {
				spriteName = _type.ToString() + "_" + _hp;
				// The _has art appears only at HP 1 with an Antique collection on the same cell.
				LECollection ec = this.cellView.GetProperty<LECollection>();
				if (_hp == 1 && ec != null && ec.type == CollectionType.Antique) {
					spriteName += "_has";
				}
			} else if (_type == ElementType.CottonCandyCreator 
			|| _type == ElementType.ColorCopier
			|| _type == ElementType.EndlessWell) {
				spriteName = _type.ToString();
			} else if (_type == ElementType.Stone) {
				spriteName = _type.ToString() + "_" + _hp;
			} else if (_type == ElementType.MiceBox) {
				spriteName = _type.ToString() + "_" + _hp;
				// A mouse box always gets a suffix, _has or _none, from the collection on its
				// cell.
				LECollection ec = this.cellView.GetProperty<LECollection>();
				if (ec != null && ec.type == CollectionType.Mice) {
					spriteName += "_has";
				} else {
					spriteName += "_none";
				}
			} else if (_type == ElementType.AddStep) {
				spriteName = _type.ToString() + "_" + _subType;
			} else if (_type == ElementType.Climber) {
				spriteName = _type.ToString() + "_" + (int)_color;
			} else if (_type == ElementType.Alternater) {
				if (_subType == 0) {
					spriteName = _type.ToString() + "_closed";
				} else if (_subType == 1) {
					spriteName = _type.ToString() + "_open";
				}
			} else if (_type == ElementType.Mushroom) {
				if (_subType == 0) {
					spriteName = _type.ToString() + "_normal";
				} else if (_subType == 1) {
					spriteName = _type.ToString() + "_little";
				}
			} else if (_type == ElementType.Bomb) {
				if (_subType == 8) {
					// Subtype 8 is the 2x2 big bomb, which UpdateView also stretches over its
					// span.
					spriteName = BombType.BigBomb2x2.ToString() + "_" + _hp;
				}
			}
			return LEAssets.current.GetSprite(spriteName);
		}

		// 刷新界面
		protected override void UpdateView () {
			SetSprite (CreateSprite ());

			Vector3 scale = new Vector3 (1, 1, 1);
			if (!isUI) {
				Vector3 position = new Vector3 (0, 0, this.transform.localPosition.z);
				// Books and subtype-8 bombs are scaled to columns by rows and shifted by half the
				// extra cells to cover the block from this cell. For example, 2 columns shift x by
				// 0.5. Other grid elements are recentred on the cell.
				if (_type == ElementType.Book || (_type == ElementType.Bomb && _subType == 8)) {
					scale.x = _colSpan;
					scale.y = _rowSpan;
					scale.z = 1;
					position.x = (scale.x / 2) - 0.5f;
					position.y = (scale.y / 2) - 0.5f;
				}
				transform.localPosition = position;
			}
			transform.localScale = scale;

			if (_type == ElementType.Button || _type == ElementType.Clock) {
				if (!isUI) {
					// The badge is placed just in front of the sprite in z, at offset 0.25, -0.25
					// for buttons and nudged slightly for clocks.
					Vector3 position = new Vector3(0, 0, -0.00001f);
					if (_type == ElementType.Button) {
						position.x = 0.25f;
						position.y = -0.25f;
					} else if (_type == ElementType.Clock) {
						position.x = -0.06f;
						position.y = -0.01f;
					}
					LECellProperty.AddIDFlag(_subType, transform, position, "IDFlag");
				} else {
					// Panel copies, and every other type below, remove any badge left over from an
					// earlier redraw.
					LECellProperty.RemoveIDFlag(transform, "IDFlag");
				}
				
			} else {
				LECellProperty.RemoveIDFlag(transform, "IDFlag");
			}
			base.UpdateView();
		}
	}
}
