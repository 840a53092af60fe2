/*
 * Builds, once in the static constructor, fixed lookup tables that sort markup element names into
 * block, inline, void, lower-case and non-closing sets. The tables also say which names are
 * allowed under a given element and map entity names to single characters. Every name comes from
 * StringTable.ejy by number, so the tables hold whatever those calls return when the type is
 * initialized. After construction the methods only read the collections and nothing here adds to
 * or removes from them. Lookups are linear ArrayList scans or exact Hashtable key matches, and
 * only two of the element tests fold the case of their input first.
 */
using System;
using System.Collections;

/// <summary>
/// All members are static and the class is never instantiated; its only state is the set of
/// collections filled by the static constructor.
/// </summary>
internal sealed class HtmlEntities
{
    /// <summary>
    /// Holds 29 names, filled by InitBlockElements and read by IsBlockElement with a case-sensitive
    /// match; two of its ids are also used as keys in the entity table.
    /// </summary>
    private static ArrayList blockElements;

    /// <summary>
    /// Holds 33 names read by IsInlineElement; IsAllowedAttribute also tests its attribute argument
    /// against this list for four of its element keys.
    /// </summary>
    private static ArrayList inlineElements;

    /// <summary>
    /// Holds 18 names read by IsVoidElement; two of its ids also appear in lowerCaseElements and
    /// two in nonClosingElements.
    /// </summary>
    private static ArrayList voidElements;

    /// <summary>
    /// Holds 13 names; IsLowerCaseElement lower-cases its input before searching, so an entry can
    /// only match if it equals a lower-cased string.
    /// </summary>
    private static ArrayList lowerCaseElements;

    /// <summary>
    /// Holds 14 names: all eleven element keys that IsAllowedAttribute recognises, plus three
    /// others.
    /// </summary>
    private static ArrayList nonClosingElements;

    /// <summary>
    /// Each attributesN list belongs to one element key in IsAllowedAttribute, and there is no list
    /// numbered 4. Every entry across all of these lists is one of the eleven element keys that the
    /// method compares against.
    /// </summary>
    private static ArrayList attributes0;

    private static ArrayList attributes1;

    private static ArrayList attributes2;

    private static ArrayList attributes3;

    private static ArrayList attributes5;

    private static ArrayList attributes9;

    private static ArrayList attributes6;

    private static ArrayList attributes7;

    /// <summary>
    /// Holds the same six ids in the same order as attributes9, but serves a different element key.
    /// </summary>
    private static ArrayList attributes10;

    private static ArrayList attributes8;

    /// <summary>
    /// Maps entity names to boxed char values; it holds 248 entries, is filled by InitEntities and
    /// is read by ContainsEntity and GetEntityChar.
    /// </summary>
    private static Hashtable entities;

    /// <summary>
    /// Runs once, before the first access to any static member. The Init calls do not depend on one
    /// another, so their order does not matter. If any StringTable.ejy call throws here, the type
    /// fails to initialize and every later use of HtmlEntities throws TypeInitializationException.
    /// </summary>
    static HtmlEntities()
    {
        InitBlockElements();

        InitInlineElements();

        InitVoidElements();

        InitLowerCaseElements();

        InitNonClosingElements();

        InitAttributes();

        InitEntities();
    }

    /// <summary>
    /// Lower-cases name with the current culture's rules before searching, so mixed-case input can
    /// match. A null name throws NullReferenceException from ToLower instead of returning false.
    /// </summary>
    internal static bool IsLowerCaseElement(string name)
    {
        return lowerCaseElements.Contains(name.ToLower());
    }

    /// <summary>
    /// Case-sensitive, unlike IsLowerCaseElement and IsNonClosingElement, so a name that differs
    /// from an entry only in case returns false. ArrayList.Contains compares with Equals and scans
    /// the whole list on a miss.
    /// </summary>
    internal static bool IsInlineElement(string name)
    {
        return inlineElements.Contains(name);
    }

    /// <summary>
    /// Uses the same exact, case-sensitive linear match as IsInlineElement, here against the 29
    /// block names.
    /// </summary>
    internal static bool IsBlockElement(string name)
    {
        return blockElements.Contains(name);
    }

    /// <summary>
    /// Exact, case-sensitive match against the 18 void names, with no case folding.
    /// </summary>
    internal static bool IsVoidElement(string name)
    {
        return voidElements.Contains(name);
    }

    /// <summary>
    /// Folds case as IsLowerCaseElement does, so it also throws on null; the folded name is then
    /// compared against the 14 entries.
    /// </summary>
    internal static bool IsNonClosingElement(string name)
    {
        return nonClosingElements.Contains(name.ToLower());
    }

    /// <summary>
    /// Decides by a chain of exact, case-sensitive string comparisons on element, each of which
    /// returns at once, so at most one branch's rule applies. For example, with element
    /// StringTable.ejy(2004100150) and attribute StringTable.ejy(2004100216), the first branch
    /// finds the attribute in attributes0 and in inlineElements and returns true. With attribute
    /// StringTable.ejy(2004100150) it returns false, because that id is in attributes0 but not in
    /// inlineElements.
    /// </summary>
    internal static bool IsAllowedAttribute
        (string element, string attribute)
    {
        // Checked first so the == comparisons below never see a null element; attribute itself is
        // never checked for null.
        if (element == null)
        {
            return false;
        }

        // The first three branches require the attribute to be in the element's own list and also
        // in inlineElements. Four of attributes0's five ids are also inline, so only those four
        // can give true. Both ids in attributes1 and in attributes2 are inline, so the second test
        // never changes the result for those two branches.
        if (element == StringTable.ejy(2004100150))
            return attributes0.Contains(attribute) && IsInlineElement(attribute);
        if (element == StringTable.ejy(2004100153))
            return attributes1.Contains(attribute) && IsInlineElement(attribute);
        if (element == StringTable.ejy(2004100110))
            return attributes2.Contains(attribute) && IsInlineElement(attribute);
        // From here on each branch tests only its own list, with no inline check, except the next
        // branch.
        if (element == StringTable.ejy(2004100119))
            return attributes3.Contains(attribute);
        // This element key has no attribute list, so any name in inlineElements is allowed. That
        // covers ten of the eleven element keys, all except StringTable.ejy(2004100150).
        if (element == StringTable.ejy(2004193669))
            return IsInlineElement(attribute);
        if (element == StringTable.ejy(2004100124))
            return attributes5.Contains(attribute);
        if (element == StringTable.ejy(2004100192))
            return attributes6.Contains(attribute);
        if (element == StringTable.ejy(2004100212))
            return attributes7.Contains(attribute);
        if (element == StringTable.ejy(2004100216))
            return attributes8.Contains(attribute);
        // attributes9 and attributes10 hold the same six ids, so this element and the next one
        // allow exactly the same names.
        if (element == StringTable.ejy(2004100161))
            return attributes9.Contains(attribute);
        if (element == StringTable.ejy(2004100182))
            return attributes10.Contains(attribute);

        // Reached when element is non-null but matches none of the eleven keys.
        return false;
    }

    /// <summary>
    /// Performs an exact, case-sensitive key test against the 248 entries. Hashtable.Contains
    /// throws ArgumentNullException for a null key, so a null entity throws here. The if/else
    /// returns the same value as the Contains call itself.
    /// </summary>
    internal static bool ContainsEntity(string entity)
    {
        if (entities.Contains(entity))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the mapped character, or '\0' when the name is not a key, so '\0' doubles as the
    /// not-found signal. No entry maps to '\0', so the two cases stay distinct. A null entity
    /// throws here, just as it does in ContainsEntity.
    /// </summary>
    internal static char GetEntityChar(string entity)
    {
        if (entities.Contains(entity))
        {
            // Values were stored as boxed char, so this cast unboxes them; InitEntities stores
            // only char literals, so the cast matches every value.
            return (char)entities[entity];
        }
        return '\0';
    }

    /// <summary>
    /// Creates a new list and adds 29 names; insertion order only affects how quickly a linear
    /// search finds a match.
    /// </summary>
    private static void InitBlockElements()
    {
        blockElements = new ArrayList();
        blockElements.Add(StringTable.ejy(2004194828));
        blockElements.Add(StringTable.ejy(2004100191));
        blockElements.Add(StringTable.ejy(2004100258));
        blockElements.Add(StringTable.ejy(2004100276));
        blockElements.Add(StringTable.ejy(2004195281));
        blockElements.Add(StringTable.ejy(2004100230));
        blockElements.Add(StringTable.ejy(2004100236));
        blockElements.Add(StringTable.ejy(2004100242));
        blockElements.Add(StringTable.ejy(2004100327));
        blockElements.Add(StringTable.ejy(2004100330));
        blockElements.Add(StringTable.ejy(2004100336));
        blockElements.Add(StringTable.ejy(2004096161));
        blockElements.Add(StringTable.ejy(2004095680));
        blockElements.Add(StringTable.ejy(2004215548));
        blockElements.Add(StringTable.ejy(2004100294));
        blockElements.Add(StringTable.ejy(2004100300));
        blockElements.Add(StringTable.ejy(2004100306));
        blockElements.Add(StringTable.ejy(2004099878));
        blockElements.Add(StringTable.ejy(2004099883));
        blockElements.Add(StringTable.ejy(2004193438));
        blockElements.Add(StringTable.ejy(2004099891));
        blockElements.Add(StringTable.ejy(2004096466));
        blockElements.Add(StringTable.ejy(2004099846));
        blockElements.Add(StringTable.ejy(2004099853));
        blockElements.Add(StringTable.ejy(2004099870));
        blockElements.Add(StringTable.ejy(2004095948));
        blockElements.Add(StringTable.ejy(2004099939));
        blockElements.Add(StringTable.ejy(2004099945));
        blockElements.Add(StringTable.ejy(2004099953));
    }

    /// <summary>
    /// Adds 33 names. Ten of the eleven element keys used in IsAllowedAttribute are added here,
    /// which is what lets the inline check in that method pass for them.
    /// </summary>
    private static void InitInlineElements()
    {
        inlineElements = new ArrayList();
        inlineElements.Add(StringTable.ejy(2004099911));
        inlineElements.Add(StringTable.ejy(2004099924));
        inlineElements.Add(StringTable.ejy(2004099931));
        inlineElements.Add(StringTable.ejy(2004095974));
        inlineElements.Add(StringTable.ejy(2004100013));
        inlineElements.Add(StringTable.ejy(2004100153));
        inlineElements.Add(StringTable.ejy(2004100016));
        inlineElements.Add(StringTable.ejy(2004099974));
        inlineElements.Add(StringTable.ejy(2004099980));
        inlineElements.Add(StringTable.ejy(2004100110));
        inlineElements.Add(StringTable.ejy(2004099989));
        inlineElements.Add(StringTable.ejy(2004099992));
        inlineElements.Add(StringTable.ejy(2004100065));
        inlineElements.Add(StringTable.ejy(2004100086));
        inlineElements.Add(StringTable.ejy(2004100095));
        inlineElements.Add(StringTable.ejy(2004100036));
        inlineElements.Add(StringTable.ejy(2004100045));
        inlineElements.Add(StringTable.ejy(2004100986));
        inlineElements.Add(StringTable.ejy(2004100119));
        inlineElements.Add(StringTable.ejy(2004096564));
        inlineElements.Add(StringTable.ejy(2004100050));
        inlineElements.Add(StringTable.ejy(2004193669));
        inlineElements.Add(StringTable.ejy(2004100059));
        inlineElements.Add(StringTable.ejy(2004099617));
        inlineElements.Add(StringTable.ejy(2004100124));
        inlineElements.Add(StringTable.ejy(2004100161));
        inlineElements.Add(StringTable.ejy(2004099637));
        inlineElements.Add(StringTable.ejy(2004100192));
        inlineElements.Add(StringTable.ejy(2004100182));
        inlineElements.Add(StringTable.ejy(2004100212));
        inlineElements.Add(StringTable.ejy(2004100216));
        inlineElements.Add(StringTable.ejy(2004099588));
        inlineElements.Add(StringTable.ejy(2004099597));
    }

    /// <summary>
    /// Adds 13 names; the ids added by the second and third Add also appear in voidElements.
    /// </summary>
    private static void InitLowerCaseElements()
    {
        lowerCaseElements = new ArrayList();
        lowerCaseElements.Add(StringTable.ejy(2004099602));
        lowerCaseElements.Add(StringTable.ejy(2004099609));
        lowerCaseElements.Add(StringTable.ejy(2004099692));
        lowerCaseElements.Add(StringTable.ejy(2004099711));
        lowerCaseElements.Add(StringTable.ejy(2004099652));
        lowerCaseElements.Add(StringTable.ejy(2004099658));
        lowerCaseElements.Add(StringTable.ejy(2004099678));
        lowerCaseElements.Add(StringTable.ejy(2004099751));
        lowerCaseElements.Add(StringTable.ejy(2004099757));
        lowerCaseElements.Add(StringTable.ejy(2004099761));
        lowerCaseElements.Add(StringTable.ejy(2004091346));
        lowerCaseElements.Add(StringTable.ejy(2004099715));
        lowerCaseElements.Add(StringTable.ejy(2004099734));
    }

    /// <summary>
    /// Adds 18 names, including StringTable.ejy(2004100150). That id is also the first element key
    /// in IsAllowedAttribute and the one key missing from inlineElements.
    /// </summary>
    private static void InitVoidElements()
    {
        voidElements = new ArrayList();
        voidElements.Add(StringTable.ejy(2004099738));
        voidElements.Add(StringTable.ejy(2004099609));
        voidElements.Add(StringTable.ejy(2004099692));
        voidElements.Add(StringTable.ejy(2004100150));
        voidElements.Add(StringTable.ejy(2004099823));
        voidElements.Add(StringTable.ejy(2004099838));
        voidElements.Add(StringTable.ejy(2004099777));
        voidElements.Add(StringTable.ejy(2004099796));
        voidElements.Add(StringTable.ejy(2004099801));
        voidElements.Add(StringTable.ejy(2004099375));
        voidElements.Add(StringTable.ejy(2004099390));
        voidElements.Add(StringTable.ejy(2004099329));
        voidElements.Add(StringTable.ejy(2004099346));
        voidElements.Add(StringTable.ejy(2004099429));
        voidElements.Add(StringTable.ejy(2004099446));
        voidElements.Add(StringTable.ejy(2004099451));
        voidElements.Add(StringTable.ejy(2004211222));
        voidElements.Add(StringTable.ejy(2004099404));
    }

    /// <summary>
    /// Adds 14 names: the eleven element keys of IsAllowedAttribute plus three other ids, one of
    /// which (2004099777) is also a void element.
    /// </summary>
    private static void InitNonClosingElements()
    {
        nonClosingElements = new ArrayList();
        nonClosingElements.Add(StringTable.ejy(2004099924));
        nonClosingElements.Add(StringTable.ejy(2004100150));
        nonClosingElements.Add(StringTable.ejy(2004100153));
        nonClosingElements.Add(StringTable.ejy(2004100110));
        nonClosingElements.Add(StringTable.ejy(2004099777));
        nonClosingElements.Add(StringTable.ejy(2004100986));
        nonClosingElements.Add(StringTable.ejy(2004100119));
        nonClosingElements.Add(StringTable.ejy(2004193669));
        nonClosingElements.Add(StringTable.ejy(2004100124));
        nonClosingElements.Add(StringTable.ejy(2004100161));
        nonClosingElements.Add(StringTable.ejy(2004100192));
        nonClosingElements.Add(StringTable.ejy(2004100212));
        nonClosingElements.Add(StringTable.ejy(2004100182));
        nonClosingElements.Add(StringTable.ejy(2004100216));
    }

    /// <summary>
    /// Builds one list per element key in IsAllowedAttribute, except StringTable.ejy(2004193669),
    /// which uses inlineElements instead. Each list is created fresh and assigned to its static
    /// field, so the order in which they are built does not matter.
    /// </summary>
    private static void InitAttributes()
    {
        // Holds the allowed names for element StringTable.ejy(2004100150); its first entry is that
        // same id.
        attributes0 = new ArrayList();
        attributes0.Add(StringTable.ejy(2004100150));
        attributes0.Add(StringTable.ejy(2004100216));
        attributes0.Add(StringTable.ejy(2004100212));
        attributes0.Add(StringTable.ejy(2004100192));
        attributes0.Add(StringTable.ejy(2004100124));

        // attributes1 (for element 2004100153) and attributes2 (for element 2004100110) hold the
        // same two ids, so each of those elements allows itself and the other.
        attributes1 = new ArrayList();
        attributes1.Add(StringTable.ejy(2004100153));
        attributes1.Add(StringTable.ejy(2004100110));

        attributes2 = new ArrayList();
        attributes2.Add(StringTable.ejy(2004100153));
        attributes2.Add(StringTable.ejy(2004100110));

        // Holds a single entry, so element 2004100119 allows only its own id.
        attributes3 = new ArrayList();
        attributes3.Add(StringTable.ejy(2004100119));

        // Serves element 2004100124, which allows itself plus 2004100212 and 2004100192.
        attributes5 = new ArrayList();
        attributes5.Add(StringTable.ejy(2004100124));
        attributes5.Add(StringTable.ejy(2004100212));
        attributes5.Add(StringTable.ejy(2004100192));

        // Serves element 2004100161. attributes10, for element 2004100182, repeats these six ids,
        // and both lists contain their own element's id.
        attributes9 = new ArrayList();
        attributes9.Add(StringTable.ejy(2004100161));
        attributes9.Add(StringTable.ejy(2004100182));
        attributes9.Add(StringTable.ejy(2004100216));
        attributes9.Add(StringTable.ejy(2004100124));
        attributes9.Add(StringTable.ejy(2004100192));
        attributes9.Add(StringTable.ejy(2004100212));

        attributes10 = new ArrayList();
        attributes10.Add(StringTable.ejy(2004100161));
        attributes10.Add(StringTable.ejy(2004100182));
        attributes10.Add(StringTable.ejy(2004100216));
        attributes10.Add(StringTable.ejy(2004100124));
        attributes10.Add(StringTable.ejy(2004100192));
        attributes10.Add(StringTable.ejy(2004100212));

        // attributes7 (element 2004100212) and attributes6 (element 2004100192) each allow
        // 2004100124 and the other element's id, but not their own.
        attributes7 = new ArrayList();
        attributes7.Add(StringTable.ejy(2004100124));
        attributes7.Add(StringTable.ejy(2004100192));

        attributes6 = new ArrayList();
        attributes6.Add(StringTable.ejy(2004100124));
        attributes6.Add(StringTable.ejy(2004100212));

        // Serves element 2004100216 with four ids, including its own.
        attributes8 = new ArrayList();
        attributes8.Add(StringTable.ejy(2004100212));
        attributes8.Add(StringTable.ejy(2004100192));
        attributes8.Add(StringTable.ejy(2004100124));
        attributes8.Add(StringTable.ejy(2004100216));
    }

    /// <summary>
    /// Fills the table with 248 name-to-character pairs. Assigning through the indexer overwrites
    /// an existing key instead of throwing, so if two ids produced equal strings, the later line
    /// would replace the earlier one without any error.
    /// </summary>
    private static void InitEntities()
    {
        // A default Hashtable compares string keys by ordinal equality, so lookups are
        // case-sensitive.
        entities = new Hashtable();

        // Each char literal is a single UTF-16 code unit, so every value fits the char that
        // GetEntityChar returns; a character outside the Basic Multilingual Plane could not be
        // stored this way.
        entities[StringTable.ejy(2004099408)] = 'Á';
        entities[StringTable.ejy(2004099493)] = 'á';
        entities[StringTable.ejy(2004099510)] = 'Â';
        entities[StringTable.ejy(2004099514)] = 'â';
        entities[StringTable.ejy(2004099470)] = '´';
        entities[StringTable.ejy(2004099474)] = 'Æ';
        entities[StringTable.ejy(2004099558)] = 'æ';
        entities[StringTable.ejy(2004099562)] = 'À';
        entities[StringTable.ejy(2004099583)] = 'à';
        entities[StringTable.ejy(2004099520)] = 'ℵ';
        entities[StringTable.ejy(2004099538)] = 'Α';
        entities[StringTable.ejy(2004099110)] = 'α';
        entities[StringTable.ejy(2004099114)] = '&';
        entities[StringTable.ejy(2004099120)] = '∧';
        entities[StringTable.ejy(2004099078)] = '∠';
        entities[StringTable.ejy(2004099084)] = 'Å';
        entities[StringTable.ejy(2004099088)] = 'å';
        entities[StringTable.ejy(2004099172)] = '≈';
        entities[StringTable.ejy(2004099176)] = 'Ã';
        entities[StringTable.ejy(2004099197)] = 'ã';
        entities[StringTable.ejy(2004099150)] = 'Ä';
        entities[StringTable.ejy(2004099157)] = 'ä';
        entities[StringTable.ejy(2004099160)] = '„';
        entities[StringTable.ejy(2004099244)] = 'Β';
        entities[StringTable.ejy(2004099251)] = 'β';
        entities[StringTable.ejy(2004099206)] = '¦';
        entities[StringTable.ejy(2004099211)] = '•';
        entities[StringTable.ejy(2004099230)] = '∩';
        entities[StringTable.ejy(2004099300)] = 'Ç';
        entities[StringTable.ejy(2004099305)] = 'ç';
        entities[StringTable.ejy(2004099322)] = '¢';
        entities[StringTable.ejy(2004099265)] = 'Χ';
        entities[StringTable.ejy(2004099287)] = 'χ';
        entities[StringTable.ejy(2004099293)] = 'ˆ';
        entities[StringTable.ejy(2004102944)] = '♣';
        entities[StringTable.ejy(2004102964)] = '≅';
        entities[StringTable.ejy(2004102971)] = '©';
        entities[StringTable.ejy(2004102926)] = '↵';
        entities[StringTable.ejy(2004102930)] = '∪';
        entities[StringTable.ejy(2004102936)] = '¤';
        entities[StringTable.ejy(2004103021)] = '†';
        entities[StringTable.ejy(2004103038)] = '‡';
        entities[StringTable.ejy(2004102979)] = '↓';
        entities[StringTable.ejy(2004102998)] = '⇓';
        entities[StringTable.ejy(2004103005)] = '°';
        entities[StringTable.ejy(2004103075)] = 'Δ';
        entities[StringTable.ejy(2004103095)] = 'δ';
        entities[StringTable.ejy(2004103099)] = '♦';
        entities[StringTable.ejy(2004103055)] = '÷';
        entities[StringTable.ejy(2004103056)] = 'É';
        entities[StringTable.ejy(2004103141)] = 'é';
        entities[StringTable.ejy(2004103158)] = 'Ê';
        entities[StringTable.ejy(2004103162)] = 'ê';
        entities[StringTable.ejy(2004103118)] = 'È';
        entities[StringTable.ejy(2004103123)] = 'è';
        entities[StringTable.ejy(2004102692)] = '∅';
        entities[StringTable.ejy(2004102696)] = '\u2003';
        entities[StringTable.ejy(2004102719)] = '\u2002';
        entities[StringTable.ejy(2004102658)] = 'Ε';
        entities[StringTable.ejy(2004102676)] = 'ε';
        entities[StringTable.ejy(2004102758)] = '≡';
        entities[StringTable.ejy(2004102762)] = 'Η';
        entities[StringTable.ejy(2004102768)] = 'η';
        entities[StringTable.ejy(2004102726)] = 'Ð';
        entities[StringTable.ejy(2004102732)] = 'ð';
        entities[StringTable.ejy(2004102738)] = 'Ë';
        entities[StringTable.ejy(2004102745)] = 'ë';
        entities[StringTable.ejy(2004102828)] = '€';
        entities[StringTable.ejy(2004102835)] = '∃';
        entities[StringTable.ejy(2004102791)] = 'ƒ';
        entities[StringTable.ejy(2004102794)] = '∀';
        entities[StringTable.ejy(2004102815)] = '½';
        entities[StringTable.ejy(2004102880)] = '¼';
        entities[StringTable.ejy(2004102901)] = '¾';
        entities[StringTable.ejy(2004102854)] = '⁄';
        entities[StringTable.ejy(2004102858)] = 'Γ';
        entities[StringTable.ejy(2004102878)] = 'γ';
        entities[StringTable.ejy(2004102434)] = '≥';
        entities[StringTable.ejy(2004102443)] = '>';
        entities[StringTable.ejy(2004102448)] = '↔';
        entities[StringTable.ejy(2004102407)] = '⇔';
        entities[StringTable.ejy(2004102410)] = '♥';
        entities[StringTable.ejy(2004102431)] = '…';
        entities[StringTable.ejy(2004102496)] = 'Í';
        entities[StringTable.ejy(2004102517)] = 'í';
        entities[StringTable.ejy(2004102470)] = 'Î';
        entities[StringTable.ejy(2004102474)] = 'î';
        entities[StringTable.ejy(2004102494)] = '¡';
        entities[StringTable.ejy(2004102562)] = 'Ì';
        entities[StringTable.ejy(2004102583)] = 'ì';
        entities[StringTable.ejy(2004102584)] = 'ℑ';
        entities[StringTable.ejy(2004102540)] = '∞';
        entities[StringTable.ejy(2004102544)] = '∫';
        entities[StringTable.ejy(2004102630)] = 'Ι';
        entities[StringTable.ejy(2004102637)] = 'ι';
        entities[StringTable.ejy(2004102640)] = '¿';
        entities[StringTable.ejy(2004102597)] = '∈';
        entities[StringTable.ejy(2004102600)] = 'Ï';
        entities[StringTable.ejy(2004102623)] = 'ï';
        entities[StringTable.ejy(2004102178)] = 'Κ';
        entities[StringTable.ejy(2004102198)] = 'κ';
        entities[StringTable.ejy(2004102202)] = 'Λ';
        entities[StringTable.ejy(2004102159)] = 'λ';
        entities[StringTable.ejy(2004102160)] = '〈';
        entities[StringTable.ejy(2004102247)] = '«';
        entities[StringTable.ejy(2004102251)] = '←';
        entities[StringTable.ejy(2004102270)] = '⇐';
        entities[StringTable.ejy(2004102213)] = '⌈';
        entities[StringTable.ejy(2004102217)] = '“';
        entities[StringTable.ejy(2004102237)] = '≤';
        entities[StringTable.ejy(2004102306)] = '⌊';
        entities[StringTable.ejy(2004102327)] = '∗';
        entities[StringTable.ejy(2004102328)] = '◊';
        entities[StringTable.ejy(2004102286)] = '\u200E';
        entities[StringTable.ejy(2004102292)] = '‹';
        entities[StringTable.ejy(2004102297)] = '‘';
        entities[StringTable.ejy(2004102381)] = '<';
        entities[StringTable.ejy(2004102386)] = '¯';
        entities[StringTable.ejy(2004102393)] = '—';
        entities[StringTable.ejy(2004102349)] = 'µ';
        entities[StringTable.ejy(2004102353)] = '·';
        entities[StringTable.ejy(2004101922)] = '−';
        entities[StringTable.ejy(2004101942)] = 'Μ';
        entities[StringTable.ejy(2004101951)] = 'μ';
        entities[StringTable.ejy(2004101892)] = '∇';
        entities[StringTable.ejy(2004101896)] = '\u00A0';
        entities[StringTable.ejy(2004101919)] = '–';
        entities[StringTable.ejy(2004101987)] = '≠';
        entities[StringTable.ejy(2004101992)] = '∋';
        entities[StringTable.ejy(2004102001)] = '¬';
        entities[StringTable.ejy(2004101959)] = '∉';
        entities[StringTable.ejy(2004101963)] = '⊄';
        entities[StringTable.ejy(2004101982)] = 'Ñ';
        entities[StringTable.ejy(2004102051)] = 'ñ';
        entities[StringTable.ejy(2004102068)] = 'Ν';
        entities[StringTable.ejy(2004102077)] = 'ν';
        entities[StringTable.ejy(2004102018)] = 'Ó';
        entities[StringTable.ejy(2004102039)] = 'ô';
        entities[StringTable.ejy(2004102043)] = 'Œ';
        entities[StringTable.ejy(2004102127)] = 'œ';
        entities[StringTable.ejy(2004102131)] = 'Ò';
        entities[StringTable.ejy(2004102084)] = 'ò';
        entities[StringTable.ejy(2004102089)] = '‾';
        entities[StringTable.ejy(2004102109)] = 'Ω';
        entities[StringTable.ejy(2004101665)] = 'ω';
        entities[StringTable.ejy(2004101685)] = 'Ο';
        entities[StringTable.ejy(2004101639)] = 'ο';
        entities[StringTable.ejy(2004101641)] = '⊕';
        entities[StringTable.ejy(2004101661)] = '∨';
        entities[StringTable.ejy(2004101730)] = 'ª';
        entities[StringTable.ejy(2004101737)] = 'º';
        entities[StringTable.ejy(2004101756)] = 'Ø';
        entities[StringTable.ejy(2004101697)] = 'ø';
        entities[StringTable.ejy(2004101714)] = 'Õ';
        entities[StringTable.ejy(2004101799)] = 'õ';
        entities[StringTable.ejy(2004101800)] = '⊗';
        entities[StringTable.ejy(2004101821)] = 'Ö';
        entities[StringTable.ejy(2004101760)] = 'ö';
        entities[StringTable.ejy(2004101783)] = '¶';
        entities[StringTable.ejy(2004101786)] = '∂';
        entities[StringTable.ejy(2004101857)] = '‰';
        entities[StringTable.ejy(2004101874)] = '⊥';
        entities[StringTable.ejy(2004101881)] = 'Φ';
        entities[StringTable.ejy(2004101839)] = 'φ';
        entities[StringTable.ejy(2004101845)] = 'π';
        entities[StringTable.ejy(2004101850)] = 'ϖ';
        entities[StringTable.ejy(2004101408)] = '±';
        entities[StringTable.ejy(2004101429)] = '£';
        entities[StringTable.ejy(2004101433)] = '′';
        entities[StringTable.ejy(2004101389)] = '″';
        entities[StringTable.ejy(2004101393)] = '∏';
        entities[StringTable.ejy(2004101476)] = '∝';
        entities[StringTable.ejy(2004101483)] = 'Ψ';
        entities[StringTable.ejy(2004101489)] = 'ψ';
        entities[StringTable.ejy(2004101447)] = '"';
        entities[StringTable.ejy(2004101450)] = '√';
        entities[StringTable.ejy(2004101470)] = '〉';
        entities[StringTable.ejy(2004101541)] = '»';
        entities[StringTable.ejy(2004101545)] = '→';
        entities[StringTable.ejy(2004101564)] = '⇒';
        entities[StringTable.ejy(2004101507)] = '⌉';
        entities[StringTable.ejy(2004101527)] = '”';
        entities[StringTable.ejy(2004101531)] = 'ℜ';
        entities[StringTable.ejy(2004101614)] = '®';
        entities[StringTable.ejy(2004101620)] = '⌋';
        entities[StringTable.ejy(2004101625)] = 'Ρ';
        entities[StringTable.ejy(2004101583)] = 'ρ';
        entities[StringTable.ejy(2004101589)] = '\u200F';
        entities[StringTable.ejy(2004101595)] = '›';
        entities[StringTable.ejy(2004101164)] = '’';
        entities[StringTable.ejy(2004101168)] = '‚';
        entities[StringTable.ejy(2004101124)] = 'Š';
        entities[StringTable.ejy(2004101129)] = 'š';
        entities[StringTable.ejy(2004101146)] = '⋅';
        entities[StringTable.ejy(2004101217)] = '§';
        entities[StringTable.ejy(2004101236)] = '\u00AD';
        entities[StringTable.ejy(2004101242)] = 'Σ';
        entities[StringTable.ejy(2004101198)] = 'σ';
        entities[StringTable.ejy(2004101202)] = 'ς';
        entities[StringTable.ejy(2004101287)] = '∼';
        entities[StringTable.ejy(2004101293)] = '♠';
        // This key id, and 2004099939 three lines below, are also in blockElements, so the same
        // string is both a block element name and an entity name; the two tables are separate and
        // never consulted together.
        entities[StringTable.ejy(2004095948)] = '⊂';
        entities[StringTable.ejy(2004101310)] = '⊆';
        entities[StringTable.ejy(2004101253)] = '∑';
        entities[StringTable.ejy(2004099939)] = '⊃';
        entities[StringTable.ejy(2004101259)] = '¹';
        entities[StringTable.ejy(2004101278)] = '²';
        entities[StringTable.ejy(2004101349)] = '³';
        entities[StringTable.ejy(2004101352)] = '⊇';
        entities[StringTable.ejy(2004101375)] = 'ß';
        entities[StringTable.ejy(2004101315)] = 'Τ';
        entities[StringTable.ejy(2004101321)] = 'τ';
        entities[StringTable.ejy(2004101343)] = '∴';
        entities[StringTable.ejy(2004104992)] = 'Θ';
        entities[StringTable.ejy(2004105012)] = 'θ';
        entities[StringTable.ejy(2004105016)] = 'ϑ';
        entities[StringTable.ejy(2004104971)] = '\u2009';
        entities[StringTable.ejy(2004104988)] = 'Þ';
        entities[StringTable.ejy(2004105056)] = 'þ';
        entities[StringTable.ejy(2004105076)] = '˜';
        entities[StringTable.ejy(2004105080)] = '×';
        entities[StringTable.ejy(2004105036)] = '™';
        entities[StringTable.ejy(2004105040)] = 'Ú';
        entities[StringTable.ejy(2004105125)] = 'ú';
        entities[StringTable.ejy(2004105142)] = '↑';
        entities[StringTable.ejy(2004105149)] = '⇑';
        entities[StringTable.ejy(2004105088)] = 'Û';
        entities[StringTable.ejy(2004105108)] = 'û';
        entities[StringTable.ejy(2004105112)] = 'Ù';
        entities[StringTable.ejy(2004105197)] = 'ù';
        entities[StringTable.ejy(2004105214)] = '¨';
        entities[StringTable.ejy(2004105156)] = 'ϒ';
        entities[StringTable.ejy(2004105160)] = 'Υ';
        entities[StringTable.ejy(2004105178)] = 'υ';
        entities[StringTable.ejy(2004104748)] = 'Ü';
        entities[StringTable.ejy(2004104755)] = 'ü';
        entities[StringTable.ejy(2004104710)] = '℘';
        entities[StringTable.ejy(2004104715)] = 'Ξ';
        entities[StringTable.ejy(2004104720)] = 'ξ';
        entities[StringTable.ejy(2004104729)] = 'Ý';
        entities[StringTable.ejy(2004104810)] = 'ý';
        entities[StringTable.ejy(2004104831)] = '¥';
        entities[StringTable.ejy(2004104773)] = 'Ÿ';
        entities[StringTable.ejy(2004104776)] = 'ÿ';
        entities[StringTable.ejy(2004104799)] = 'Ζ';
        entities[StringTable.ejy(2004104866)] = 'ζ';
        entities[StringTable.ejy(2004104873)] = '\u200D';
        entities[StringTable.ejy(2004104895)] = '\u200C';
    }
}
