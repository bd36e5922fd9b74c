// Replacement of the Eppy plug-in: its Tuple of three items, as the scripts use it.
namespace Eppy
{
    public class Tuple<T1, T2, T3>
    {
        public T1 Item1 { get; private set; }
        public T2 Item2 { get; private set; }
        public T3 Item3 { get; private set; }

        public Tuple(T1 item1, T2 item2, T3 item3)
        {
            Item1 = item1;
            Item2 = item2;
            Item3 = item3;
        }

        public void Unpack(out T1 item1, out T2 item2, out T3 item3)
        {
            item1 = Item1;
            item2 = Item2;
            item3 = Item3;
        }
    }

    public static class Tuple
    {
        public static Tuple<T1, T2, T3> Create<T1, T2, T3>(T1 item1, T2 item2, T3 item3)
        {
            return new Tuple<T1, T2, T3>(item1, item2, item3);
        }

        public static void Unpack<T1, T2, T3>(Tuple<T1, T2, T3> tuple, out T1 item1, out T2 item2, out T3 item3)
        {
            tuple.Unpack(out item1, out item2, out item3);
        }
    }
}
