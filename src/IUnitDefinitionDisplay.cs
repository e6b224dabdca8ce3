/// <summary>
/// A view that shows a unit definition.
/// </summary>
public interface IUnitDefinitionDisplay
{
    UnitDefinition definition { set; }
}
