/// <summary>
/// A DataClass whose UpdateTime override always returns an empty string.
/// </summary>
public class FactoryDefData : DataClass {
    public FactoryDefData(){
    }
    public override string UpdateTime() {
        return (string.Empty);
    }
}
