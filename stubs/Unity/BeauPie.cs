// Stand-in for BeauPie.OrderedDictionary: the front end imports the namespace and uses nothing of it, so the namespace is declared empty.
namespace BeauPie.OrderedDictionary
{
}
