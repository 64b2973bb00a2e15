// Editor of the sermon-notes page that Views/Notes.xaml.cs builds: note boxes are
// contenteditable div.note elements, fill-in blanks are input.fillInBlank elements, both with
// the fragment id as element id, and the hidden input #fragID holds the id of the note box being
// edited. Their inline handlers call getKey and saveContent; the app calls the other functions
// through WebView.Eval (NotesViewModel). Every change reaches the app as "<id>|||<html or value>"
// through jsBridge, the interface the Android renderer registers.
var zalvitiaMobileEditor = (function () {
    var lastSaved = {};     // fragment id -> content last sent to the app
    var savedRange = null;  // last selection inside the current note box
    var started = false;

    function currentElement() {
        var id = document.getElementById('fragID').value;
        return id ? document.getElementById(id) : null;
    }

    function setCurrent(id) {
        document.getElementById('fragID').value = id;
    }

    function saveContent(id, html, isNote) {
        if (isNote) {
            setCurrent(id);
        }
        lastSaved[id] = html;
        jsBridge.invokeSaveAction(id + '|||' + html);
    }

    // Saves a note box whose content changed without an input event.
    function saveIfChanged(el) {
        if (lastSaved[el.id] !== el.innerHTML) {
            saveContent(el.id, el.innerHTML, true);
        }
    }

    function getKey(event, id, html) {
        setCurrent(id);
        if (lastSaved[id] !== html) {
            saveContent(id, html, true);
        }
    }

    function focusOnCurrentEditedElement() {
        var el = currentElement();
        if (!el) {
            return null;
        }
        el.focus();
        if (savedRange && el.contains(savedRange.startContainer)) {
            var sel = window.getSelection();
            sel.removeAllRanges();
            sel.addRange(savedRange);
        }
        return el;
    }

    // Clears the background colour of the elements the selection touches (a span left without
    // style is unwrapped); returns how many.
    function clearHighlights(el) {
        var sel = window.getSelection();
        var nodes = el.querySelectorAll('[style]');
        var count = 0;
        for (var i = 0; i < nodes.length; i++) {
            var node = nodes[i];
            if (node.style.backgroundColor && sel.containsNode(node, true)) {
                node.style.backgroundColor = '';
                if (!node.getAttribute('style')) {
                    node.removeAttribute('style');
                    if (node.tagName === 'SPAN') {
                        while (node.firstChild) {
                            node.parentNode.insertBefore(node.firstChild, node);
                        }
                        node.parentNode.removeChild(node);
                    }
                }
                count++;
            }
        }
        return count;
    }

    // { tagName: 'b' | 'i' | 'u' } toggles that style on the selection; { tagName: 'span',
    // bgColor } highlights it. From the highlighter button (fromHighlighter) a highlighted
    // selection loses its highlight instead.
    function setFormatting(options) {
        var el = focusOnCurrentEditedElement();
        if (!el) {
            return;
        }
        if (options.tagName === 'span') {
            if (!(options.fromHighlighter && clearHighlights(el) > 0)) {
                document.execCommand('styleWithCSS', false, true);
                document.execCommand('hiliteColor', false, options.bgColor);
            }
        } else {
            var commands = { b: 'bold', i: 'italic', u: 'underline' };
            document.execCommand(commands[options.tagName], false, null);
        }
        saveIfChanged(el);
    }

    function removeHighlighting() {
        var el = focusOnCurrentEditedElement();
        if (!el) {
            return;
        }
        clearHighlights(el);
        saveIfChanged(el);
    }

    // Run by the renderer after each page load (Helpers/Source.cs).
    function init() {
        if (started) {
            return;
        }
        started = true;
        var notes = document.querySelectorAll('.note');
        for (var i = 0; i < notes.length; i++) {
            lastSaved[notes[i].id] = notes[i].innerHTML;
        }
        document.addEventListener('focusin', function (e) {
            if (e.target.classList && e.target.classList.contains('note')) {
                setCurrent(e.target.id);
            }
        });
        document.addEventListener('selectionchange', function () {
            var el = currentElement();
            var sel = window.getSelection();
            if (el && sel.rangeCount > 0 && el.contains(sel.anchorNode)) {
                savedRange = sel.getRangeAt(0).cloneRange();
            }
        });
    }

    return {
        init: init,
        getKey: getKey,
        saveContent: saveContent,
        setFormatting: setFormatting,
        removeHighlighting: removeHighlighting,
        focusOnCurrentEditedElement: focusOnCurrentEditedElement
    };
})();
