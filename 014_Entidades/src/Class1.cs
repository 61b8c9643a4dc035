namespace Entidades
{
    class Class1
    {
    }//fin clase
}
