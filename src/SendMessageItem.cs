/*
 * List row for one friend in a message-sending box. Info holds the friend, a selection flag and an
 * index. Assigning info redraws the name, avatar and selection mark, and toggling flips the flag
 * and notifies the owning box.
 */
using UnityEngine;

public class SendMessageItem : MonoBehaviour
{
    public class Info
    {
        public FriendModel friendModel;
        public bool selected;
        public int index;

        public Info(int index, FriendModel friendModel, bool selected)
        {
            this.friendModel = friendModel;
            this.index = index;
            this.selected = selected;
        }
    }

    public GameObject selectView;
    public HeadIcon headIcon;
    public UnityEngine.UI.Text fullName;

    [HideInInspector] public SendMessageBox box;

    private Info _info;

    public Info info
    {
        get { return _info; }
        set
        {
            // Reference comparison: assigning the same Info object again skips the redraw.
            if (_info == value)
                return;
            _info = value;
            SetSelected(info.selected);
            UserModel userModel = GameManager.Instance.User;
            FriendModel friend = info.friendModel;
            // A row without a friend shows an empty name and leaves the head icon unchanged.
            fullName.text = friend == null ? string.Empty : friend.AutomaticName;
            if (friend != null)
                headIcon.SetFaceBookId(friend.FbId, friend.AvatarId);
        }
    }

    public void SetSelected(bool selected)
    {
        info.selected = selected;
        selectView.SetActive(selected);
    }

    public void OnSelectChanged()
    {
        info.selected = !info.selected;
        selectView.SetActive(info.selected);
        // box must be set by the owner before the row can be toggled; otherwise this call throws
        // NullReferenceException.
        box.OnItemSelectedChanged();
    }
}
