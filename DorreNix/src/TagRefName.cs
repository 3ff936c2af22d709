/*
 * Wraps one settable name string, assigned from the constructor argument unchanged.
 */
namespace DorreNix
{
    public class TagRefName
    {
        public string Name { get; set; }
        public TagRefName (string Name)
        {
            this.Name = Name;
        }
    }
}
