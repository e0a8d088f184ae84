/*
 * Stores a teleporter's numeric ID as the cell's "teleId" value and draws it as an entrance or
 * exit according to the ID's parity. UpdateView offsets and rotates the sprite by the cell's
 * direction and adds an ID badge on grid instances. A change of cell direction triggers a redraw.
 */
using UnityEngine;
using QuabeRex.Utils;
using UnityEngine.Events;
using System.Collections.Generic;
using UnityEngine.UI;
using Dropdown = UnityEngine.UI.Dropdown;
using DropdownEvent = UnityEngine.UI.Dropdown.DropdownEvent;

namespace LevelEditor
{
	// 传送门属性
	public class LETeleporter : LECellProperty {
		[SerializeField]
		private int _id = 1;
		public int id { get { return _id; } set { _id = value; } }
		/// <summary>
		/// Odd IDs are entrances and even IDs are exits, so 3 is in and 4 is out. A negative odd ID
		/// leaves remainder -1 and counts as out.
		/// </summary>
		public bool isIn { get { return (_id % 2 == 1); } }

		public override string PropertyName ()
		{
			return "Teleporter";
		}

		// 判断相等
		public override bool Equals(LECellProperty other) {
			if (other is LETeleporter) {
				LETeleporter t = other as LETeleporter;
				return t._id == this._id;
			}
			return false;
		}

		// 当Cell的方向改变后调用
		public override void OnCellDirectionChanged (Direction direction) 
		{
			UpdateView();
		}

		// 获取属性面板的视图
		public override List<RectTransform> GetPropertyInfoView (bool includeTitle)
		{
			List<RectTransform> ret = base.GetPropertyInfoView (true);
			{
				PropertyInputView idView = PropertyViewManager.Current.CreateInputView ();
				idView.SetView ("ID", _id.ToString (), true, delegate (string str) {
						// Panel input is held at 1 or more; loaded values are not clamped.
						_id = Mathf.Max(1, idView.numberValue);
					});
				ret.Add (idView.transform as RectTransform);
			}
			return ret;
		}

		// 复制数据
		public override bool CopyFrom(LECellProperty other) {
			LETeleporter tw = other as LETeleporter;
			if (tw == null) {
				return false;
			}
			_id = tw._id;
			return base.CopyFrom(other);
		}

		// 是否可反序列化
		public override bool CanDeserialize(MTJSONObject cellData) {
			return cellData["teleId"] != null;
		}

		// 反序列化
		public override bool Deserialize(MTJSONObject cellData) {
			MTJSONObject saveData = cellData["teleId"];
			if (saveData != null) {
				_id = (int)saveData.i;
				return base.Deserialize(cellData);
			}
			return false;
		}

		// 序列化
		public override bool Serialize(MTJSONObject cellData) {
			// Written as a plain value on the cell itself, not inside a nested dictionary.
			cellData.Set("teleId", _id);
			return base.Serialize(cellData);
		}

		// 从关卡中删除自己
		public override void RemoveSelfFromCellData(MTJSONObject cellData) {
			cellData.Remove("teleId");
		}

		// 更新界面
		protected override void UpdateView () {
			var spName = "LETeleporter";
			if (isIn) {
				spName += "_In";
			} else {
				spName += "_Out";
			}
			SetSprite(LEAssets.current.GetSprite(spName));

			Vector3 angle = new Vector3(0, 0, 0);
			if (!isUI) {
				Vector3 pos = new Vector3(0, 0, this.transform.localPosition.z);
				// Entrance and exit sit 0.3 from the centre on opposite sides along the cell's
				// direction, each rotated to match. Any direction other than Up, Left or Right
				// uses the default branch.
				switch(cellView.direction)
				{
				case Direction.Up:
					pos.y = isIn ? 0.3f : -0.3f;
					angle.z = 180;
					break;
				case Direction.Left:
					pos.x = isIn ? -0.3f : 0.3f;
					angle.z = 270;
					break;
				case Direction.Right:
					pos.x = isIn ? 0.3f : -0.3f;
					angle.z = 90;
					break;
				default:
					pos.y = isIn ? -0.3f : 0.3f;
					angle.z = 0;
					break;
				}
				transform.localPosition = pos;
			}
			transform.localEulerAngles = angle;

			if (!isUI) {
				LECellProperty.AddIDFlag(_id, transform, new Vector3(0, isIn ? 0.3f : -0.3f, -0.00001f), "IDFlag");
			} else {
				LECellProperty.RemoveIDFlag(transform, "IDFlag");
			}

			base.UpdateView();
		}
	}
}
