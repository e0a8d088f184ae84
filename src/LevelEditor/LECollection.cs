/*
 * Holds the editor settings for a collectible on a level cell: its type, facing, row and column
 * span, and occurrence index. The property setters normalize these values and tie facing or span
 * to the type, and Awake passes the serialized fields back through those setters. The panel
 * callbacks for spans use the setters, but copying and JSON load write the raw fields directly.
 * UpdateView picks the sprite, scale, offset and rotation, and registers the start cell and span
 * with the editor grid. Adding or removing a collection also refreshes a matching box element on
 * the same cell.
 */
using UnityEngine;
using QuabeRex.Utils;
using System.Collections.Generic;
using UnityEngine.UI;
using Dropdown = UnityEngine.UI.Dropdown;
using DropdownEvent = UnityEngine.UI.Dropdown.DropdownEvent;

namespace LevelEditor {
	// 收集物属性
	public class LECollection : LECellProperty {
		// 收集物类型
		[SerializeField]
		private CollectionType _type;
		/// <summary>
		/// A None value is stored as ToyUnicorn, so this setter never leaves the type empty.
		/// </summary>
		public CollectionType type {
			get { return _type; }
			set {
				_type = value;
				if (_type == CollectionType.None) {
					_type = CollectionType.ToyUnicorn;
				}
			}
		}

		// 当前的方向
		[SerializeField]
		private int _directionIndex;
		/// <summary>
		/// Only an index into fourDirections is stored. An index outside the array reads as
		/// Direction.None, and setting a direction that is not in the array stores index 0.
		/// </summary>
		public Direction direction {
			get { return _directionIndex >= 0 && _directionIndex < fourDirections.Length ? fourDirections[_directionIndex] : Direction.None; }
			set { 
				_directionIndex = System.Array.IndexOf<Direction>(fourDirections, value);
				if (_directionIndex == -1) {
					_directionIndex = 0;
				}
			}
		}

		// 占用的行数
		[SerializeField]
		private int _rowSpan = 1;
		/// <summary>
		/// Capped at 7. Only ToyDuck gets a lower bound of 1, and it stays square because this
		/// value is copied into the column span. For ToyUnicorn the facing follows the shape: 3
		/// rows by 2 columns gives Up, while equal spans give Left.
		/// </summary>
		public int rowSpan {
			get { return _rowSpan; }
			set {
				_rowSpan = Mathf.Min(value, 7);
				if (_type == CollectionType.ToyUnicorn) {
					if (_rowSpan > _colSpan) {
						this.direction = Direction.Up;
					} else {
						this.direction = Direction.Left;
					}
				} else if (_type == CollectionType.ToyDuck) {
					if (_rowSpan < 1) _rowSpan = 1;
					_colSpan = _rowSpan;
				}
			}
		}

		// 占据的列数
		[SerializeField]
		private int _colSpan = 1;
		/// <summary>
		/// Mirrors rowSpan: the same cap of 7 and the same unicorn facing rule. For ToyDuck, this
		/// value overwrites the row span.
		/// </summary>
		public int colSpan {
			get { return _colSpan; }
			set { 
				_colSpan = Mathf.Min(value, 7);
				if (_type == CollectionType.ToyUnicorn) {
					if (_rowSpan > _colSpan) {
						this.direction = Direction.Up;
					} else {
						this.direction = Direction.Left;
					}
				} else if (_type == CollectionType.ToyDuck) {
					if (_colSpan < 1) _colSpan = 1;
					_rowSpan = _colSpan;
				}
			}
		}

		// 出现几率
		[SerializeField]
		private int _occurrence;

		/// <summary>
		/// Type is reassigned first so the span setters branch on the corrected type. For a ToyDuck
		/// the row span wins: 2 rows by 3 columns becomes 2 by 2, because setting rowSpan copies 2
		/// into the column span before colSpan is set.
		/// </summary>
		protected override void Awake() {
			base.Awake();

			type = _type;
			direction = direction;
			rowSpan = _rowSpan;
			colSpan = _colSpan;
		}

		public override string PropertyName ()
		{
			return "Collection";
		}

		// 判断相等
		public override bool Equals(LECellProperty other) {
			if (other is LECollection) {
				LECollection c = other as LECollection;
				return c._type == _type && c._directionIndex == _directionIndex && 
				c._rowSpan == _rowSpan && c._colSpan == _colSpan && c._occurrence == _occurrence;
			}
			return false;
		}

		// 获取属性面板的视图
		public override List<RectTransform> GetPropertyInfoView (bool includeTitle)
		{
			// Span inputs are created only for ToyUnicorn. Other types get the base entries plus
			// the occurrence dropdown.
			List<RectTransform> ret = base.GetPropertyInfoView (true);
			PropertyInputView rowSpanView = null;
			PropertyInputView colSpanView = null;
			
			PropertyDropdownView directionView = PropertyViewManager.Current.CreateDropdownView();
			if (_type == CollectionType.ToyUnicorn) {
				rowSpanView = PropertyViewManager.Current.CreateInputView();
				colSpanView = PropertyViewManager.Current.CreateInputView();
			}
			if (rowSpanView != null) {
				// The edit goes through the rowSpan setter, so a value above 7 is clamped and
				// written back into this field. Otherwise the column field is resynced. The lambda
				// reads colSpanView, which is assigned before any edit can fire.
				rowSpanView.SetView("Row Span", _rowSpan.ToString(), true, delegate(string str){
						rowSpan = rowSpanView.numberValue;
						if (rowSpanView.numberValue != _rowSpan) {
							rowSpanView.SetInputValue(_rowSpan.ToString());
						} else if (colSpanView.numberValue != _colSpan) {
							colSpanView.SetInputValue(_colSpan.ToString());
						}
				});
				ret.Add (rowSpanView.transform as RectTransform);
			}
			if (colSpanView != null) {
				// Same round trip for columns: either rewrite this field after clamping, or resync
				// the row field.
				colSpanView.SetView("Col Span", _colSpan.ToString(), true, delegate(string str){
						colSpan = colSpanView.numberValue;
						if (colSpanView.numberValue != _colSpan) {
							colSpanView.SetInputValue(_colSpan.ToString());
						} else if (rowSpanView.numberValue != _rowSpan) {
							rowSpanView.SetInputValue(_rowSpan.ToString());
						}
				});
				ret.Add (colSpanView.transform as RectTransform);
			}
			{
				// The dropdown created at the top serves as the occurrence picker, and the chosen
				// index is stored unchecked.
				DropdownEvent occurrenceEvent = new DropdownEvent ();
				occurrenceEvent.AddListener (delegate (int index) {
						_occurrence = index;
					});
				directionView.SetView("Occurrence", _toyOccurrenceSgtring, _occurrence, occurrenceEvent);
				ret.Add(directionView.transform as RectTransform);
			}
			
			return ret;
		}

		// 复制数据
		public override bool CopyFrom(LECellProperty other) {
			// A null or non-collection source returns false and changes nothing.
			LECollection ec = other as LECollection;
			if (ec == null) {
				return false;
			}
			_type = ec._type;
			_rowSpan = ec._rowSpan;
			_colSpan = ec._colSpan;
			_directionIndex = ec._directionIndex;
			_occurrence = ec._occurrence;
			return base.CopyFrom(other);
		}

		// 是否可以反序列化
		public override bool CanDeserialize(MTJSONObject cellData) {
			return cellData["collection"] != null;
		}

		// 反序列化
		public override bool Deserialize(MTJSONObject cellData) {
			MTJSONObject saveData = cellData["collection"];
			if (saveData != null) {
				// Fields are set directly, so clamping and type rules do not run here. The saved
				// Direction value is converted back to an index.
				_type = (CollectionType)saveData["type"].i;
				_rowSpan = saveData["rowSpan"].i;
				_colSpan = saveData["colSpan"].i;
				_directionIndex = GetFourDirectionIndex((Direction)saveData.GetInt("direction"));
				_occurrence = saveData.GetInt ("occurrence");

				return base.Deserialize(cellData);
			}
			return false;
		}

		// 序列化
		public override bool Serialize(MTJSONObject cellData) {
			MTJSONObject elementData = cellData["collection"];
			if (elementData == null || !elementData.isDict) {
				elementData = MTJSONObject.CreateDict ();
				cellData.Add ("collection", elementData);
			}
			elementData.Set ("type", (int)_type);
			elementData.Set ("rowSpan", _rowSpan);
			elementData.Set ("colSpan", _colSpan);
			// Saves the Direction value rather than the index. This lookup needs _directionIndex
			// to lie inside fourDirections.
			elementData.Set ("direction", (int)fourDirections[_directionIndex]);
			elementData.Set ("occurrence", _occurrence);
			
			return base.Serialize(cellData);
		}

		// 从关卡中删除自己
		public override void RemoveSelfFromCellData(MTJSONObject cellData) {
			cellData.Remove("collection");
		}

		// 添加到Cell中
		public override void OnAddToCell() {
			if (!isUI) {
				CheckToUpdateOthers();
			}
			base.OnAddToCell();
		}
		// Cell中删除
		public override void OnRemoveFromCell() {
			// Clears the start flag that UpdateView registered for this cell, then lets a box on
			// the cell redraw without the collection.
			if (!isUI && LevelEditorController.current != null) {
				LECellModel cm = this.cellView.model;
				int row = cm.row;
				int col = cm.col;
				LevelEditorController.current.grid.DeleteCollectionStartFlag(row, col);

				CheckToUpdateOthers();
			}
			base.OnRemoveFromCell();
		}

		void CheckToUpdateOthers() {
			// Mouse and antique boxes pick their sprite by whether a matching collection shares
			// their cell, so a matching pair schedules a box refresh.
			LEElement e = cellView.GetProperty<LEElement>();
			if (e != null) {
				if ((_type == CollectionType.Mice && e.type == ElementType.MiceBox) || 
				(_type == CollectionType.Antique && e.type == ElementType.AntiqueBox)) {
					e.DelayUpdateView(0);
				}
			}
		}

		// 刷新界面
		protected override void UpdateView () {
			// A None type clears the sprite and skips the transform and grid registration.
			if (_type == CollectionType.None) {
				SetSprite (null);
				base.UpdateView ();
				return;
			}
			float scaleX = 1;
			if (_type == CollectionType.ToyUnicorn) {
				// The sprite is chosen by the long-to-short side ratio, matched within 0.01
				// against 1, 2, 1.5 or 4/3. For example, 3x3 gives envelope1x1 with scaleX 1.5;
				// 2x4 gives envelope1x2 with scaleX 2; 2x3 gives envelope2x3 with scaleX 1; 3x4
				// gives envelope3x4 with scaleX 1. Any other ratio, such as 1x3, keeps envelope1x1
				// at scale 1.
				int maxSpan = System.Math.Max(_rowSpan, _colSpan);
				int minSpan = System.Math.Min(_rowSpan, _colSpan);
				float ratio = (float)maxSpan / minSpan;
				float const1x1 = 1;
				float const1x2 = 2;
				float const2x3 = 1.5f;
				float const3x4 = 4.0f / 3;
				float ratioError = 0.01f;
				string spriteKey = "envelope1x1";
				if (ratio > const1x1 - ratioError && ratio < const1x1 + ratioError) {
					spriteKey = "envelope1x1";
					scaleX = 0.5f * _colSpan;
				} else if (ratio > const1x2 - ratioError && ratio < const1x2 + ratioError) {
					spriteKey = "envelope1x2";
					scaleX = minSpan;
				} else if (ratio > const2x3 - ratioError && ratio < const2x3 + ratioError) {
					spriteKey = "envelope2x3";
					scaleX = 0.5f * minSpan;
				} else if (ratio > const3x4 - ratioError && ratio < const3x4 + ratioError) {
					spriteKey = "envelope3x4";
				}
				SetSprite(LEAssets.current.GetSprite(spriteKey));
			} else {
				SetSprite(LEAssets.current.GetSprite(_type.ToString()));
			}
			
			var direction = fourDirections[_directionIndex];
			
			Vector3 scale = new Vector3(1.0f, 1.0f, 1.0f);
			Vector3 angle = new Vector3(0, 0, 0);
			if (!isUI) {
				Vector3 position = new Vector3(0, 0, this.transform.localPosition.z);
				if (_type == CollectionType.ToyDuck) {
					// A duck scales by its smaller span and shifts by half the extra cells. For
					// example, a 2x2 duck is scaled 2 and moved 0.5 on x and y so it covers the
					// block from this cell.
					scale.x = scale.y = scale.z = Mathf.Min(_rowSpan, _colSpan);
					position.x = (scale.x / 2) - 0.5f;
					position.y = (scale.y / 2) - 0.5f;
				} else if (_type == CollectionType.ToyUnicorn) {
					// Both facings apply scaleX on x and y and centre the art over colSpan by
					// rowSpan cells.
					if (direction == Direction.Left || direction == Direction.Right) {
						scale.x = scaleX;
						scale.y = scaleX;
						position.x = (float)(_colSpan) / 2 - 0.5f;
						position.y = (float)(_rowSpan) / 2 - 0.5f;
					} else {
						scale.x = scaleX;
						scale.y = scaleX;
						position.x = (float)(_colSpan) / 2 - 0.5f;
						position.y = (float)(_rowSpan) / 2 - 0.5f;
					}
				}
				transform.localPosition = position;
			} else {
				if (_type == CollectionType.ToyUnicorn) {
					scale.x = 0.5f;
				}
			}
			// Degrees about z: 90 for Left, 270 for Right, 180 for Down, and 0 otherwise.
			switch(direction)
			{
			case Direction.Left:
				angle.z = 90;
				break;
			case Direction.Right:
				angle.z = 270;
				break;
			case Direction.Down:
				angle.z = 180;
				break;
			default:
				angle.z = 0;
				break;
			}
			transform.localScale = scale;
			transform.localEulerAngles = angle;

			if (!isUI) {
				// Each grid redraw re-registers the start cell with the current span and
				// occurrence.
				LECellModel cm = this.cellView.model;
				int row = cm.row;
				int col = cm.col;
				LevelEditorController.current.grid.AddCollectionStartFlag(row, col, _rowSpan, _colSpan, _occurrence);
			}
			
			base.UpdateView();
		}
	}
}
