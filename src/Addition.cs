/// <summary>
/// The view of a cell's addition.
/// </summary>
public class Addition : GridMaskedView
{
    private AdditionModel _model;

    public AdditionModel model
    {
        get { return _model; }
        set { _model = value; }
    }

    public AdditionModel addition
    {
        get { return _model; }
    }
}
