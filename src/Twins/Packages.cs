/*
 * Named package nodes of the model tree. Each class sets only its TsmName and parent through
 * TsmPackage and adds no behaviour. The classes differ only in the name string, such as
 * "Architecture", "Repository" or "Twin", so a new package needs just another constructor of the
 * same shape.
 */
namespace Twins
{
    public class Pac_0002_0009 : TsmRTE.TsmPackage
    {
        public Pac_0002_0009(TsmRTE.TsmBase oParent)
        {
            TsmName = "Sequence Diagrams";
            TsmParent = oParent;
        }
    }

    public class Pac_0001_0002 : TsmRTE.TsmPackage
    {
        public Pac_0001_0002(TsmRTE.TsmBase oParent)
        {
            TsmName = "Architecture";
            TsmParent = oParent;
        }
    }

    public class Pac_0010_0011 : TsmRTE.TsmPackage
    {
        public Pac_0010_0011(TsmRTE.TsmBase oParent)
        {
            TsmName = "Twin";
            TsmParent = oParent;
        }
    }

    public class Pac_0001_0010 : TsmRTE.TsmPackage
    {
        public Pac_0001_0010(TsmRTE.TsmBase oParent)
        {
            TsmName = "Repository";
            TsmParent = oParent;
        }
    }

    public class Pac_0001_0080 : TsmRTE.TsmPackage
    {
        public Pac_0001_0080(TsmRTE.TsmBase oParent)
        {
            TsmName = "TismStereotypes";
            TsmParent = oParent;
        }
    }
}
