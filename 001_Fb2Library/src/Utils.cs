using System;
using System.IO;
using System.Text;

/// <summary>TextReader, считывающий данные из входного потока типа Stream, 
/// с возможным преобразованием текста в заданную кодировку</summary>
internal sealed class EncodingDetectingReader : TextReader
{
    /// <summary>
    /// Initial size of both the byte and char buffers. It is also the number of bytes decoded when
    /// searching for an encoding declaration, so a declaration beyond the first 16384 bytes is not
    /// seen.
    /// </summary>
    const int MinSize = 16384;
    Stream _stream;
    byte[] _byteBuffer;
    int _bufferIndex;
    int _bufferSize;
    Encoding _encoding;
    Decoder _decoder;
    char[] _charBuffer;
    int _charsCount;
    int _charsIndex;
    
    /// <summary>Конструктор</summary>
    /// <param name="stream">Входной поток</param>
    /// <param name="defaultEncoding">Предлагаемая кодировка преобразования считанного содержимого (при наличии метаданных о кодировке, использована будет именно она), 
    /// если null, кодировка по умолчанию UTF-8</param>
    public EncodingDetectingReader(Stream stream, Encoding defaultEncoding)
    {
        if (defaultEncoding == null)
            defaultEncoding = Encoding.UTF8;

        // Detection reads ahead and then rewinds with Seek. A stream that cannot seek is therefore
        // copied whole into memory, and the copy step closes the original stream.
        if (!stream.CanSeek)
            stream = EnsureSeekableStream(stream);
        _stream = stream;
        _byteBuffer = new byte[EncodingDetectingReader.MinSize];
        // Four bytes cover the longest mark that DetectDecoder checks. If fewer than four bytes
        // are read, no mark is detected.
        _bufferSize = stream.Read(this._byteBuffer, 0, 4);
        _charBuffer = new char[EncodingDetectingReader.MinSize];
        _decoder = DetectDecoder(_byteBuffer, ref _bufferIndex, _bufferSize);
        // Number of mark bytes to skip after rewinding. It is zero when no mark was found, because
        // _bufferIndex only advances on a match.
        int encodingVolume = _bufferIndex;
        if (_decoder == null)
        {
            // With no mark, the rest of the first block is decoded with the suggested encoding
            // only to search for a declaration. A recognised declaration replaces this decoder.
            _decoder = defaultEncoding.GetDecoder();
            _bufferSize += stream.Read(_byteBuffer, 4, EncodingDetectingReader.MinSize - 4);
            FillCharBuffer();
            Decoder tmpDecoder = DetectDeclaredEncoding();
            if (tmpDecoder != null)
                _decoder = tmpDecoder;
        }            
        // Detection consumed bytes and characters, so the stream is rewound and both buffers are
        // emptied. Reading then starts over from the first byte with the chosen decoder.
        _stream.Seek(0, SeekOrigin.Begin);
        _charsCount = _charsIndex = 0;
        // Reads past the mark so it never reaches the caller as text.
        if (encodingVolume > 0)
            stream.Read(_byteBuffer, 0, encodingVolume);
        _bufferIndex = _bufferSize = 0;
    }

    /// <summary>Текущая кодировка</summary>
    public Encoding Encoding
    {
        // Null when neither a mark nor a recognised declaration set it; the suggested default
        // encoding is never stored here.
        get { return _encoding; }
    }

    /// <summary>Проверка рабочего потока: если не поддерживает прямого перемещения,
    /// то данные копируются во временный поток в памяти</summary>
    Stream EnsureSeekableStream(Stream stream)
    {
        const int bufferLength = 100000;
        byte[] buffer = new byte[bufferLength];
        int checkCounter;
        MemoryStream tmpStream = new MemoryStream();
        while ((checkCounter = stream.Read(buffer, 0, bufferLength)) > 0)
            tmpStream.Write(buffer, 0, checkCounter); 
        tmpStream.Seek(0, SeekOrigin.Begin);
        // The caller's stream is closed here. The memory copy becomes the stream this reader owns
        // and closes in Close.
        stream.Close();
        return tmpStream;
    }

    /// <summary>
    /// Decodes every not-yet-decoded byte in _byteBuffer and appends the result after the unread
    /// characters. Afterwards _bufferIndex equals _bufferSize, so the same bytes are never decoded
    /// twice.
    /// </summary>
    internal void FillCharBuffer()
    {
        //Смещение остатка, если нужно
        if (_charsIndex > 0 )
        {
            // Unread characters are moved to the front so the tail can take new output. When
            // everything has been read, only the counters are reset.
            if (_charsIndex < _charsCount)
                Array.Copy(_charBuffer, _charsIndex, _charBuffer, 0, _charsCount - _charsIndex);
            _charsCount -= _charsIndex;
            _charsIndex = 0;
        }    
        //Увеличение размера буфера если возникла необходимость
        int newLength = _decoder.GetCharCount(_byteBuffer, _bufferIndex, _bufferSize - _bufferIndex);
        int freeSpace = _charBuffer.Length - _charsCount;
        // The buffer grows by exactly the decoded size. For example, a length of 16384 holding
        // 16000 unread characters with 1000 new ones leaves free space of 384, which is less than
        // 1000, so the new length is 17384.
        if (freeSpace < newLength)
        {
            char[] tmp = new char[_charBuffer.Length + newLength];
            Array.Copy(_charBuffer, _charsIndex, tmp, 0, _charsCount - _charsIndex);
            _charBuffer = tmp;
        }
        //Перекодирование
        _charsCount = _charsIndex + _decoder.GetChars(_byteBuffer, _bufferIndex, 
            _bufferSize - _bufferIndex, _charBuffer, _charsIndex);
        // The Decoder keeps a multi-byte sequence split at the block end and completes it on the
        // next call, so no bytes are held back here.
        _bufferIndex = _bufferSize;
    }        

    //Функция определения кодировки потока с возвратом корректного декодера
    internal Decoder DetectDecoder(byte[] bytes, ref int bufferIndex, int count)
    {
        if (4 > count - bufferIndex)
            return null;
        //проверка BOM на известные кодировки с последующим смещением буфера к сути документа
        uint code = (uint)bytes[bufferIndex] << 24 | (uint)bytes[bufferIndex + 1] << 16 | 
            (uint)bytes[bufferIndex + 2] << 8 | (uint)bytes[bufferIndex + 3];
        // The first four bytes form one big-endian value. Shorter marks are tested afterwards on
        // the same value with trailing bytes dropped, so the order of the checks decides which
        // mark wins when patterns share leading bytes.
        switch (code)
        {
            case 60:
            case 4294901758:
                bufferIndex += code == 60 ? 0 : 4;
                _encoding = Encoding.UTF8;
                return new Utf32BigEndianDecoder();
            case 1006632960:
            case 4278189823:
                bufferIndex += code == 1006632960 ? 0 : 4;
                _encoding = Encoding.UTF8;
                return new Utf32LittleEndianDecoder();
        } 
        // Dropping the lowest byte leaves the first three bytes.
        code >>= 8;
        if (code == 15711167U)
        {
            bufferIndex += 3;
            _encoding = Encoding.UTF8;
            return Encoding.UTF8.GetDecoder();
        }
        // Dropping another byte leaves the first two bytes.
        code >>= 8;
        switch (code)
        {
            case 60:
            case 65279:
                bufferIndex += code == 60 ? 0 : 2;
                _encoding = Encoding.BigEndianUnicode;
                return Encoding.BigEndianUnicode.GetDecoder();
            case 15360:
            case 65534:
                bufferIndex += code == 15360 ? 0 : 2;
                _encoding = new UnicodeEncoding(false, false);
                return _encoding.GetDecoder();
            default:
                return null;
        }
    }

    /// <summary>Перемещение к следующему символу</summary>  
    int InternalRead()
    {
        // Uses only characters already decoded and never touches the stream, so the detection
        // helpers see at most the first block.
        if (_charsIndex < _charsCount)
            return _charBuffer[_charsIndex++];
        return -1;
    }

    /// <summary>Просмотр текущего символа без перемещения</summary>        
    int PrevReadPosition()
    {
        int result = InternalRead();
        if (result != -1)
            _charsIndex--;
        return result;
    }

    /// <summary>Сравнивает текущую позицию со строкой</summary>
    /// <param name="compareString">Строка</param>
    /// <returns>true если сравнение успешно, false если данные в потоке не соответствуют заданной строке</returns>
    bool StrictEquals(string compareString)
    {
        // The first character is only peeked, so a mismatch there leaves the position unchanged. A
        // later mismatch leaves the position past the mismatching character. compareString must
        // not be empty.
        int tmpChar = PrevReadPosition();
        if (tmpChar != compareString[0])
            return false;
        // The loop starts again at index 0, consuming the character that was peeked.
        for (int index = 0, end = compareString.Length; tmpChar != -1 && index < end; index++)
        {
            tmpChar = InternalRead();
            char charCheck = compareString[index];
            if (tmpChar != charCheck)
                return false;
        }
        return true;
    }

    /// <summary>Отбрасывает несимвольные данные до начала осмысленного чтения</summary>
    void LightSkipNotCharData()
    {
        char charCheck = (char)PrevReadPosition();
        while (charCheck == 32 || charCheck == 9 || charCheck == 13 || charCheck == 10)
        {
            int tempPos = _charsIndex;
            charCheck = (char)InternalRead();
            if (charCheck != 32)
            {
                switch (charCheck)
                {
                    case '\t':
                        continue;
                    case '\r':
                        continue;
                }
                if (charCheck != '\n')
                {
                    // The first non-whitespace character is put back.
                    _charsIndex = tempPos;
                    break;
                }
            }
        }
    }


    /// <summary>Извлекает строку, заключённую в одинарные или двойные кавычки</summary>
    /// <returns>Строка или null, если в текущей позиции нет кавычки</returns>
    private string RoundQuotesRead()
    {
        int charCheck = PrevReadPosition();
        if (charCheck == '\'' || charCheck == '\"')
        {
            InternalRead();
            // Start of the quoted text, just after the opening quote. Only the same quote
            // character closes it, so the other quote kind may appear inside.
            int readIndex = _charsIndex;
            for (int c = InternalRead(); c != -1 && c != charCheck; c = InternalRead()) 
            {}
            // Reached only when no character follows the opening quote.
            if (_charsIndex <= readIndex)
                return string.Empty;
            // The closing quote is excluded. For 'ab' with text starting at r, the loop stops at r
            // + 3, giving 2 characters.
            return new string(_charBuffer, readIndex, _charsIndex - readIndex - 1);
        }
        return null;
    }

    /// <summary>Чтение значения атрибута с заданным именем</summary>
    /// <param name="mainString">Заданная строка поиска</param>
    /// <returns>Значение атрибута или null, если атрибут не обнаружен</returns>
    string EncodingDefined(string mainString)
    {
        // Returns a quoted value only when the next name equals mainString and is followed by the
        // separator string. Otherwise it returns null, leaving the position wherever matching
        // stopped.
        LightSkipNotCharData();
        string readString = ReadName();
        if (mainString == readString)
        {
            LightSkipNotCharData();           
            if (StrictEquals(StringTable.ejy(2004287683)))
            {
                LightSkipNotCharData();
                return RoundQuotesRead();
            }
        }
        return null;
    }

    /// <summary>Чтение пары имя-значение атрибута</summary>
    /// <param name="readString">Найденное имя атрибута</param>
    /// <returns>Значение атрибута или null, если значение не обнаружено</returns>
    string ReadAttributeSymbol(out string readString)
    {
        // Accepts any name. readString is null when no name starts here, which ends the caller's
        // attribute loop.
        LightSkipNotCharData();                
        readString = ReadName();
        if (readString != null)
        {
            LightSkipNotCharData();
            if (StrictEquals(StringTable.ejy(2004287683)))
            {
                LightSkipNotCharData();
                return RoundQuotesRead();
            }
        }
        return null;
    }

    /// <summary>Перемещение за первое вхождение заданной строки</summary>
    /// <param name="searchString">Искомая строка</param>
    void SkipPast(string searchString)
    {
        // Consumes characters through the first occurrence of searchString. If there is none, it
        // reads to the end of the decoded data.
        int tmpChar = InternalRead();
        for (int index = 0, end = searchString.Length; index < end && tmpChar != -1; tmpChar = InternalRead())
        {
            if (searchString[index] == tmpChar)
            {
                index++;
                if (index == end)
                    return;
            }
            else
                index = 0;
        }
    }

    /// <summary>Определение кодировки по объявлению в начале документа</summary>
    /// <returns>Декодер или null, если декодер не обнаружен</returns>
    internal Decoder DetectDeclaredEncoding()
    {
        // Works on the first decoded block. The first attribute must be present but its value is
        // not used; only the second one names the encoding.
        if (StrictEquals(StringTable.ejy(2004291210)))
        {
            string firstAttribute = EncodingDefined(StringTable.ejy(2004105769));
            if (firstAttribute != null)
            {
                string encName = EncodingDefined(StringTable.ejy(2004291230));
                if (encName != null)
                {
                    // Encoding.GetEncoding throws for an unknown name. The exception is ignored
                    // and the search continues with the tag scan.
                    try
                    {
                        Encoding tmpEncoding = Encoding.GetEncoding(encName);
                        if (tmpEncoding != null)
                        {
                            _encoding = tmpEncoding;
                            return tmpEncoding.GetDecoder();
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                // Moves past the end of the declaration so the tag scan starts after it.
                SkipPast(StringTable.ejy(2004291297));
            }
        }
        // Also reached when the declaration prefix is absent; scanning continues from wherever
        // matching stopped.
        return FindEncodingDeclaration();
    }

    /// <summary>Поиск описания кодировки в тэгах текста</summary>
    /// <returns>Декодер или null, если декодер не обнаружен</returns> 
    internal Decoder FindEncodingDeclaration()
    {
        // Scans the rest of the decoded block tag by tag. 60 is the character code of '<'.
        for (int mainCode = InternalRead(); mainCode != -1; mainCode = InternalRead())
        {
            char charCheck = (char)mainCode;
            if (charCheck == 60)
            {
                string openTag = ReadName();
                if (openTag != null)
                {
                    if (StringMethods.StringStrictEquals(openTag, StringTable.ejy(2004099715)))
                    {
                        string attValue = null;
                        string attVal = null;
                        string attName;
                        string readValue;
                        // Reads every attribute of the tag. When a name repeats, the last value is
                        // kept.
                        while (true)
                        {
                            readValue = ReadAttributeSymbol(out attName);
                            if (attName == null)
                                break;
                            else if (StringMethods.StringStrictEquals(attName, StringTable.ejy(2004291305)))
                            {
                                attValue = readValue;
                            }
                            else if (StringMethods.StringStrictEquals(attName, StringTable.ejy(2004291270)))
                            {
                                attVal = readValue;
                            }
                        }
                        // Both attributes must be present, and the first must equal the expected
                        // value, before the second is parsed for an encoding name.
                        if (attValue != null &&
                            StringMethods.StringStrictEquals(attValue, StringTable.ejy(2004105653)) &&
                            attVal != null)
                        {
                            int index = attVal.IndexOf(StringTable.ejy(2004287729));
                            if (index >= 0)
                            {
                                index = attVal.IndexOf(StringTable.ejy(2004287683), index);
                                if (index >= 0)
                                {
                                    // The name starts just after the separator and runs to the
                                    // terminator or to the end of the value, then is trimmed. For
                                    // example, a separator at 7 and a terminator at 14 give
                                    // Substring(8, 6).
                                    index++;
                                    int encTypeEnd = attVal.IndexOf(StringTable.ejy(2004095736), index);
                                    if (encTypeEnd < 0)
                                        encTypeEnd = attVal.Length;
                                    string encName = attVal.Substring(index, encTypeEnd - index).Trim();
                                    try
                                    {
                                        Encoding tmpEncoding = Encoding.GetEncoding(encName);
                                        _encoding = tmpEncoding;
                                        return tmpEncoding.GetDecoder();
                                    }
                                    catch
                                    {
                                        // An unknown name does not stop the search; later tags are
                                        // still checked.
                                        continue;
                                    }
                                }
                            }
                        }                            
                    }                        
                }
            }
        }
        // Null keeps the suggested default decoder in place.
        return null;
    }

    /// <summary>Чтение имени тэга xml</summary>
    /// <returns>Имя тэга или null если данные не соответствуют синтаксису xml</returns>
    internal string ReadName()
    {
        // Name characters are letters, digits, '-', '_' and ':'. The position ends on the first
        // other character. Null is returned when the current character is not a name character or
        // the data is exhausted.
        int tempData = PrevReadPosition();
        if (tempData == -1)
            return null;
        char charToString = (char)tempData;
        int tempPos = _charsIndex;
        // The scan stops on the last decoded character, so it never indexes past _charsCount.
        while (_charsIndex < _charsCount - 1 && 
            (char.IsLetterOrDigit(charToString) || charToString == '-' || 
            charToString == '_' || charToString == ':'))
            charToString = _charBuffer[_charsIndex += 1];
        if (tempPos == _charsIndex) 
            return null;
        return new string(_charBuffer, tempPos, _charsIndex - tempPos);
    }
            
    /// <summary>Переход к следующей позиции в потоке, к следующему символу, отличному от пробела или символа разрыва строки</summary>
    internal void SkipWhitespace()
    {
        // Skips space, CR and LF only, stopping at the last decoded character at most.
        char charToSkip = (char)PrevReadPosition();
        while (_charsIndex < _charsCount - 1 && 
            (charToSkip == ' ' || charToSkip == '\r' || charToSkip == '\n'))
            charToSkip = _charBuffer[_charsIndex += 1];
    }

    /// <summary>Перемещение к заданному символу</summary>
    /// <param name="charToSkip">Искомый символ</param>
    internal void SkipUntilChar(char charToSkip)
    {
        char charToCheck = (char)PrevReadPosition();
        while (_charsIndex < _charsCount - 1 && charToCheck != charToSkip)
            charToCheck = _charBuffer[_charsIndex += 1];
    }

    /// <summary>Валидация пары значений параметров XML-тэга</summary>
    /// <returns>Строковое значение параметра тэга или null в случае ошибки в данных</returns>
    internal string ReadAssignedValue()
    {
        // The first character after '=' and any spaces is taken as the quote. The value runs up to
        // the next occurrence of that character, which is consumed.
        SkipUntilChar('=');
        if (_charsIndex < _charsCount)
        {
            _charsIndex++;
            SkipWhitespace();
            if (_charsIndex < _charsCount)
            {
                char skipBack = _charBuffer[_charsIndex];
                _charsIndex++;
                int newPosition = _charsIndex;
                SkipUntilChar(skipBack);
                if (_charsIndex < _charsCount)
                {
                    string resString = new string(_charBuffer, newPosition, _charsIndex - newPosition);
                    _charsIndex++;
                    return resString;
                }
            }
        }            
        return null;
    }

    /// <summary>Перемещение к следующему символу</summary>
    /// <returns>Код следующего символа</returns>
    public override int Peek()
    {
        // Goes through Read, so unlike PrevReadPosition it may refill the buffer from the stream.
        int num = this.Read();
        if (num != -1)
            this._charsIndex--;
        return num;
    }

    /// <summary>Чтение следующего символа из входного потока</summary>
    /// <returns>Код следующего символа</returns>
    public override int Read()
    {
        // Refills only when every decoded character has been read. FillCharBuffer then writes from
        // position 0.
        if (this._charsIndex == this._charsCount)
        {
            this._bufferSize = this._stream.Read(this._byteBuffer, 0, this._byteBuffer.Length);
            this._bufferIndex = 0;
            if (this._bufferSize == 0)
                return -1;
            this.FillCharBuffer();
        }
        if (this._charsIndex < this._charsCount)
            return this._charBuffer[this._charsIndex++];
        return -1;
    }

    /// <summary>Чтение данных из входного потока</summary>
    /// <param name="buffer">Буфер с данными</param>
    /// <param name="index">Остаток данных</param>
    /// <param name="count">Полное количество данных</param>
    /// <returns>Количество прочитанных данных</returns>
    public override int Read(char[] buffer, int index, int count)
    {
        if (this._charsIndex == this._charsCount)
        {
            this._bufferSize = this._stream.Read(this._byteBuffer, 0, this._byteBuffer.Length);
            this._bufferIndex = 0;
            if (this._bufferSize == 0)
                return 0;
            this.FillCharBuffer();
        }
        if (this._charsIndex < this._charsCount)
        {
            // Returns only characters already decoded, so fewer than count may come back before
            // the end. Zero means the stream is exhausted.
            count = Math.Min(this._charsCount - this._charsIndex, count);
            Array.Copy(this._charBuffer, this._charsIndex, buffer, index, count);
            this._charsIndex += count;
            return count;
        }
        return 0;
    }

    /// <summary>Чтение блока данных из входного потока</summary>
    /// <param name="buffer">Буфер с данными</param>
    /// <param name="index">Остаток данных</param>
    /// <param name="count">Полное количество данных</param>
    /// <returns>Количество прочитанных данных</returns>
    public override int ReadBlock(char[] buffer, int index, int count)
    {
        // Like Read, this may return fewer than count before the end of the stream.
        return this.Read(buffer, index, count);
    }

    /// <summary>Чтение строки из входного потока вместе с символами её окончания</summary>
    /// <param name="buffer">Буфер с данными</param>
    /// <param name="index">Начальная позиция в буфере</param>
    /// <param name="count">Граничная позиция в буфере</param>
    /// <returns>Количество прочитанных символов</returns>
    public int ReadLine(char[] buffer, int index, int count)
    {            
        // Reads only already decoded characters and never refills. count is an end position in
        // buffer, not a length, so writing stops when index plus the characters read reaches it. A
        // CR followed by LF is returned together.
        int tempNumber = 0;
        for (int tempData = InternalRead(); tempData != -1; tempData = InternalRead())
        {
            buffer[tempNumber + index] = (char)tempData;
            tempNumber++;
            if (tempNumber + index == count)
                break;
            if (tempData == '\r')
            {
                if (PrevReadPosition() != '\n')
                    break;
                tempData = InternalRead();
                buffer[tempNumber + index] = (char)tempData;
                tempNumber++;
                break;
            }
            else if (tempData == '\n')
                break;                
        }
        return tempNumber;
    }

    /// <summary>Чтение контента потока</summary>
    /// <returns>Строковое представление контента потока</returns>
    public override string ReadToEnd()
    {
        char[] buffer = new char[100000];
        int count = 0;
        StringBuilder sb = new StringBuilder();
        while ((count = this.Read(buffer, 0, buffer.Length)) > 0)
            sb.Append(buffer, 0, count);
        return sb.ToString();
    }

    /// <summary>Закрытие входного потока</summary>
    public override void Close()
    {
        // Closes the owned stream, which is the in-memory copy when the input could not seek.
        this._stream.Close();
    }
}

/// <summary>Стек повторно используемых объектов, растущий на заданный шаг</summary>
/// <typeparam name="T0">Параметр типа</typeparam>
internal sealed class ObjectStack<T0> where T0 : class
{
    /// <summary>
    /// Slots keep their objects after Pop so that Push can hand them back for reuse.
    /// </summary>
    T0[] _nodesCollection = null;
    int _definitionByIndex = 0;
    int _lenDefinition = 0;
    int _definitionIndex = 0;

    /// <summary>Конструктор</summary>
    /// <param name="length">Шаг увеличения ёмкости</param>
    public ObjectStack(int length)
    {
        // Capacity grows by this step each time. With a step of 8, capacity goes 0, 8, 16, 24.
        _definitionIndex = length;
    }

    /// <summary>Размер списка</summary>
    public int Count
    {
        get { return this._lenDefinition; }
        set { this._lenDefinition = value; }
    }

    /// <summary>Ёмкость списка</summary>
    public int Size
    {
        get { return this._definitionByIndex; }            
    }

    /// <summary>Работа с элементами</summary>
    /// <param name="index">Индекс</param>
    /// <returns>Элемент, при ошибке значение по умолчанию</returns>
    public T0 this[int index]
    {
        get
        {
            // Bounds are checked against capacity, not Count, so slots above Count still return
            // their old objects.
            if (index < 0)
                return default(T0);
            if (index >= this._definitionByIndex)
                return default(T0);
            return this._nodesCollection[index];
        }
        set
        {
            // No bounds check; index must be below Size.
            this._nodesCollection[index] = value;
        }
    }

    /// <summary>Уменьшение списка на один элемент</summary>
    /// <returns>Новый последний элемент или null при отсутствии в списке таковых</returns>
    public T0 Pop()
    {
        // The popped object stays in its slot. Returns the new top, or null when no element
        // remains.
        this._lenDefinition--;
        if (this._lenDefinition > 0)
            return this._nodesCollection[this._lenDefinition - 1];
        return default(T0);
    }

    /// <summary>Увеличение списка на один элемент</summary>
    /// <returns>Объект в новой последней ячейке или null, если ячейка ещё не заполнена</returns>
    public T0 Push()
    {
        // Grows only when full, copying the existing references into the larger array.
        if (this._lenDefinition == this._definitionByIndex)
        {
            int newDefinition = this._definitionByIndex + this._definitionIndex;              
            T0[] tmp = new T0[newDefinition];
            if (this._nodesCollection != null)
                Array.Copy(this._nodesCollection, tmp, this._definitionByIndex);                
            this._definitionByIndex = newDefinition;
            this._nodesCollection = tmp;
        }
        int index = this._lenDefinition;
        this._lenDefinition = index + 1;
        // Returns whatever object the slot already held, or null on first use. The caller stores a
        // new object through the indexer.
        return this._nodesCollection[index];
    }

    /// <summary>Удаление элемента по индексу</summary>
    /// <param name="index">Индекс удаляемого элемента</param>
    public void RemoveAt(int index)
    {
        // Number of elements after index that move down by one. With Count 5 and index 1, three
        // elements shift.
        int temppos = this._lenDefinition - index - 1;
        this._nodesCollection[index] = default(T0);            
        Array.Copy(this._nodesCollection, index + 1, this._nodesCollection, index, temppos);
        this._lenDefinition--;
    }
}
